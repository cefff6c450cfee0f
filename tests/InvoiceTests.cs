using Xunit;

namespace Tests
{
    public class InvoiceTests : DbTest
    {
        /// <summary>
        /// Order 1, entry 2 invoiced 3 and 300; blue invoice 800 (3, 300) traced through receivable 30 and
        /// outbound entry 41 to it; red invoice 900 (-3, -300) reversing it. Order 3, entry 4 invoiced 4 and
        /// 400 by blue invoice 810, traced through receivable 32 and outbound entry 43.
        /// </summary>
        public InvoiceTests()
        {
            Row("T_SAL_ORDER", "FID", 1, "FBILLNO", "XSDD001", "F_INVOICEAMOUNT", 300);
            Row("T_SAL_ORDERENTRY", "FENTRYID", 2, "FID", 1, "FQTY", 10, "F_INVOICEQTY", 3, "F_F_INVOICEAMOUNT", 300);
            Row("T_SAL_OUTSTOCKENTRY_R", "FENTRYID", 41, "FID", 40, "FSOENTRYID", 2);
            Row("T_AR_RECEIVABLEENTRY_LK", "FENTRYID", 31, "FSBILLID", 40, "FSID", 41, "FALLAMOUNTFOR_D", 300);
            Row("T_IV_SALESIC", "FID", 800);
            Row("T_IV_SALESICENTRY", "FENTRYID", 801, "FID", 800, "FPRICEQTY", 3, "FALLAMOUNTFOR", 300);
            Row("T_IV_SALESICENTRY_LK", "FENTRYID", 801, "FSTABLENAME", "T_AR_RECEIVABLEENTRY", "FSBILLID", 30, "FSID", 31);
            Row("T_IV_SALESIC", "FID", 900);
            Row("T_IV_SALESICENTRY", "FENTRYID", 901, "FID", 900, "FPRICEQTY", -3, "FALLAMOUNTFOR", -300);
            Row("T_IV_SALESICENTRY_LK", "FENTRYID", 901, "FSTABLENAME", "T_IV_SALESICENTRY", "FSBILLID", 800, "FSID", 801);
            Row("T_SAL_ORDER", "FID", 3, "FBILLNO", "XSDD003", "F_INVOICEAMOUNT", 400);
            Row("T_SAL_ORDERENTRY", "FENTRYID", 4, "FID", 3, "FQTY", 10, "F_INVOICEQTY", 4, "F_F_INVOICEAMOUNT", 400);
            Row("T_SAL_OUTSTOCKENTRY_R", "FENTRYID", 43, "FID", 42, "FSOENTRYID", 4);
            Row("T_AR_RECEIVABLEENTRY_LK", "FENTRYID", 33, "FSBILLID", 42, "FSID", 43, "FALLAMOUNTFOR_D", 400);
            Row("T_IV_SALESIC", "FID", 810);
            Row("T_IV_SALESICENTRY", "FENTRYID", 811, "FID", 810, "FPRICEQTY", 4, "FALLAMOUNTFOR", 400);
            Row("T_IV_SALESICENTRY_LK", "FENTRYID", 811, "FSTABLENAME", "T_AR_RECEIVABLEENTRY", "FSBILLID", 32, "FSID", 33);
        }

        [Theory]
        [InlineData("800 810", 0, 0, 0, 0)]
        [InlineData("900", 6, 600, 4, 400)]
        public void UnauditTakesTheInvoicedFiguresOffTheOrder(string invoiceIds, decimal qty, decimal amount, decimal secondQty, decimal secondAmount)
        {
            Host.RunOperation("IV_SALESIC", "UnAudit", invoiceIds.Split(' '));

            Assert.Equal(qty, Number("F_INVOICEQTY", "T_SAL_ORDERENTRY", 2, "FENTRYID"));
            Assert.Equal(amount, Number("F_F_INVOICEAMOUNT", "T_SAL_ORDERENTRY", 2, "FENTRYID"));
            Assert.Equal(amount, Number("F_INVOICEAMOUNT", "T_SAL_ORDER", 1));
            Assert.Equal(secondQty, Number("F_INVOICEQTY", "T_SAL_ORDERENTRY", 4, "FENTRYID"));
            Assert.Equal(secondAmount, Number("F_F_INVOICEAMOUNT", "T_SAL_ORDERENTRY", 4, "FENTRYID"));
            Assert.Equal(secondAmount, Number("F_INVOICEAMOUNT", "T_SAL_ORDER", 3));
        }
    }
}
