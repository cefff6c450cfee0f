using Xunit;

namespace Tests
{
    public class ReceivableTests : DbTest
    {
        [Fact]
        public void ReceiptAuditAddsItsReceivedAmountToTheOrder()
        {
            Row("T_SAL_ORDER", "FID", 1, "FBILLNO", "XSDD001", "F_AMOUNT", 1000);
            Row("T_AR_RECEIVEBILL", "FID", 10, "FSALEORGID", 1, "FSETTLEORGID", 1);
            Row("T_AR_RECEIVEBILLSRCENTRY", "FENTRYID", 11, "FID", 10, "FSRCBILLTYPEID", "SAL_SaleOrder", "FSRCBILLNO", "XSDD001", "FREALRECAMOUNTFOR", 500);

            Host.RunOperation("AR_RECEIVEBILL", "Audit", "10");

            Assert.Equal(1500m, Number("F_AMOUNT", "T_SAL_ORDER", 1));
        }
    }
}
