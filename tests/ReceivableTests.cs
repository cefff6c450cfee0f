/*
 * Tests that auditing receipts and refunds adds their amounts to the F_AMOUNT of the sales orders
 * they trace to, and that unauditing takes those amounts off again. A receipt entry either names
 * an order directly or points to a receivable. A receivable's linked entries are followed to
 * outbound or return entries that carry an order number. The amount credited is the linked entry's
 * amount, not the receipt entry's total.
 */
using Xunit;

namespace Tests
{
    public class ReceivableTests : DbTest
    {
        /// <summary>
        /// Receipt 10: 500 on a receivable whose entries trace 300 to an outbound entry of XSDD002 and 200 to one of
        /// XSDD001, and 500 straight on XSDD001.
        /// </summary>
        private static void Receipt(int saleOrgId)
        {
            Row("T_SAL_ORDER", "FID", 1, "FBILLNO", "XSDD001", "F_AMOUNT", 1000);
            Row("T_SAL_ORDER", "FID", 2, "FBILLNO", "XSDD002", "F_AMOUNT", 2000);
            Row("T_AR_RECEIVEBILL", "FID", 10, "FSALEORGID", saleOrgId, "FSETTLEORGID", saleOrgId);
            Row("T_AR_RECEIVEBILLSRCENTRY", "FENTRYID", 11, "FID", 10, "FSRCBILLTYPEID", "AR_receivable", "FREALRECAMOUNTFOR", 500);
            Row("T_AR_RECEIVEBILLSRCENTRY_LK", "FENTRYID", 11, "FSBILLID", 30);
            // Entry 12 names XSDD001 directly with 500. Entry 11's 500 is split by the receivable
            // links into 300 and 200.
            Row("T_AR_RECEIVEBILLSRCENTRY", "FENTRYID", 12, "FID", 10, "FSRCBILLTYPEID", "SAL_SaleOrder", "FSRCBILLNO", "XSDD001", "FREALRECAMOUNTFOR", 500);
            Receivable("T_SAL_OUTSTOCKENTRY_R", "FSOORDERNO", "XSDD002");
            Row("T_AR_RECEIVABLEENTRY", "FENTRYID", 32, "FID", 30);
            Row("T_AR_RECEIVABLEENTRY_LK", "FENTRYID", 32, "FSBILLID", 40, "FSID", 42, "FALLAMOUNTFOR_D", 200);
            Row("T_SAL_OUTSTOCKENTRY_R", "FENTRYID", 42, "FID", 40, "FSOORDERNO", "XSDD001");
        }

        /// <summary>Receivable 30, entry 31, linked to entry 41 of bill 40 in that table with that order number.</summary>
        private static void Receivable(string sourceTable, string orderNoColumn, string orderNo)
        {
            Row("T_AR_RECEIVABLE", "FID", 30);
            Row("T_AR_RECEIVABLEENTRY", "FENTRYID", 31, "FID", 30);
            Row("T_AR_RECEIVABLEENTRY_LK", "FENTRYID", 31, "FSBILLID", 40, "FSID", 41, "FALLAMOUNTFOR_D", 300);
            Row(sourceTable, "FENTRYID", 41, "FID", 40, orderNoColumn, orderNo);
        }

        [Fact]
        public void ReceiptAuditAddsItsReceivedAmountsToTheOrders()
        {
            Receipt(1);

            Host.RunOperation("AR_RECEIVEBILL", "Audit", "10");

            // Order 1 gets 1000 + 200 through the receivable + 500 direct = 1700, and order 2 gets
            // 2000 + 300 = 2300.
            Assert.Equal(1700m, Number("F_AMOUNT", "T_SAL_ORDER", 1));
            Assert.Equal(2300m, Number("F_AMOUNT", "T_SAL_ORDER", 2));
        }

        [Fact]
        public void ReceiptUnauditTakesTheAmountsOffAgain()
        {
            Receipt(1);
            Host.RunOperation("AR_RECEIVEBILL", "Audit", "10");

            // Unauditing after the audit returns both orders to their seeded totals.
            Host.RunOperation("AR_RECEIVEBILL", "UnAudit", "10");

            Assert.Equal(1000m, Number("F_AMOUNT", "T_SAL_ORDER", 1));
            Assert.Equal(2000m, Number("F_AMOUNT", "T_SAL_ORDER", 2));
        }

        [Fact]
        public void ReceiptOfOrganisation100302ChangesNothing()
        {
            // The same receipt under sale and settle organisation 100302 leaves both orders
            // unchanged.
            Receipt(100302);

            Host.RunOperation("AR_RECEIVEBILL", "Audit", "10");

            Assert.Equal(1000m, Number("F_AMOUNT", "T_SAL_ORDER", 1));
            Assert.Equal(2000m, Number("F_AMOUNT", "T_SAL_ORDER", 2));
        }

        [Fact]
        public void RefundAuditAddsItsWrittenOffAmountToTheReturnsOrder()
        {
            Row("T_SAL_ORDER", "FID", 3, "FBILLNO", "XSDD003", "F_AMOUNT", 1000);
            Row("T_AR_REFUNDBILL", "FID", 20, "FSALEORGID", 1);
            Row("T_AR_REFUNDBILLSRCENTRY", "FENTRYID", 21, "FID", 20, "FSOURCETYPE", "AR_receivable");
            Row("T_AR_REFUNDBILLSRCENTRY_LK", "FENTRYID", 21, "FSBILLID", 30);
            // Here the receivable traces to a return entry whose FORDERNO is XSDD003, so the
            // refund adds 300 to order 3, giving 1300.
            Receivable("T_SAL_RETURNSTOCKENTRY", "FORDERNO", "XSDD003");

            Host.RunOperation("AR_REFUNDBILL", "Audit", "20");

            Assert.Equal(1300m, Number("F_AMOUNT", "T_SAL_ORDER", 3));
        }
    }
}
