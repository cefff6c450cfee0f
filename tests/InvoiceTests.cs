/*
 * Tests that unauditing sales invoices takes their invoiced quantity and amount off the sales
 * order entry and the order they trace back to. The constructor seeds two blue invoices and a red
 * invoice. Each blue invoice is traced from invoice entry to receivable entry to outbound entry to
 * order entry. The red invoice is linked straight to the first blue invoice's entry. The order
 * figures start equal to what the blue invoices added, so a full reversal leaves zero.
 */
using Xunit;

namespace Tests
{
    public class InvoiceTests : DbTest
    {
        /// <summary>
        /// Blue invoice 800 (3, 300) on order 1, blue invoice 810 (4, 400) on order 3, and red invoice 900
        /// (-3, -300) reversing invoice 800.
        /// </summary>
        public InvoiceTests()
        {
            BlueInvoice(1, 800, 3, 300);
            BlueInvoice(3, 810, 4, 400);
            Row("T_IV_SALESIC", "FID", 900);
            Row("T_IV_SALESICENTRY", "FENTRYID", 901, "FID", 900, "FPRICEQTY", -3, "FALLAMOUNTFOR", -300);
            Row("T_IV_SALESICENTRY_LK", "FENTRYID", 901, "FSTABLENAME", "T_IV_SALESICENTRY", "FSBILLID", 800, "FSID", 801);
        }

        /// <summary>
        /// Order <paramref name="order"/> and its entry order + 1, invoiced qty and amount by the blue invoice (entry
        /// invoice + 1), which is traced through receivable 29 + order and outbound entry 40 + order to that entry.
        /// </summary>
        private static void BlueInvoice(int order, int invoice, decimal qty, decimal amount)
        {
            // For order 1 and invoice 800 the chain is invoice entry 801, receivable 30 entry 31,
            // outbound bill 40 entry 41, then order entry 2. Order 3 gives 811, 32/33, 42/43 and
            // 4, so the two chains never share an id.
            Row("T_SAL_ORDER", "FID", order, "FBILLNO", "XSDD00" + order, "F_INVOICEAMOUNT", amount);
            Row("T_SAL_ORDERENTRY", "FENTRYID", order + 1, "FID", order, "FQTY", 10, "F_INVOICEQTY", qty, "F_F_INVOICEAMOUNT", amount);
            Row("T_SAL_OUTSTOCKENTRY_R", "FENTRYID", order + 40, "FID", order + 39, "FSOENTRYID", order + 1);
            Row("T_AR_RECEIVABLEENTRY_LK", "FENTRYID", order + 30, "FSBILLID", order + 39, "FSID", order + 40, "FALLAMOUNTFOR_D", amount);
            Row("T_IV_SALESIC", "FID", invoice);
            Row("T_IV_SALESICENTRY", "FENTRYID", invoice + 1, "FID", invoice, "FPRICEQTY", qty, "FALLAMOUNTFOR", amount);
            Row("T_IV_SALESICENTRY_LK", "FENTRYID", invoice + 1, "FSTABLENAME", "T_AR_RECEIVABLEENTRY", "FSBILLID", order + 29, "FSID", order + 30);
        }

        [Theory]
        [InlineData("800 810", 0, 0, 0, 0)]
        [InlineData("900", 6, 600, 4, 400)]
        public void UnauditTakesTheInvoicedFiguresOffTheOrder(string invoiceIds, decimal qty, decimal amount, decimal secondQty, decimal secondAmount)
        {
            // The ids are split on spaces so that several invoices go through one operation.
            // Unauditing red invoice 900 subtracts -3 and -300, which raises entry 2 from 3 to 6
            // and from 300 to 600, while order 3 stays as it was.
            Host.RunOperation("IV_SALESIC", "UnAudit", invoiceIds.Split(' '));

            Assert.Equal(qty, Number("F_INVOICEQTY", "T_SAL_ORDERENTRY", 2, "FENTRYID"));
            Assert.Equal(amount, Number("F_F_INVOICEAMOUNT", "T_SAL_ORDERENTRY", 2, "FENTRYID"));
            Assert.Equal(amount, Number("F_INVOICEAMOUNT", "T_SAL_ORDER", 1));
            Assert.Equal(secondQty, Number("F_INVOICEQTY", "T_SAL_ORDERENTRY", 4, "FENTRYID"));
            Assert.Equal(secondAmount, Number("F_F_INVOICEAMOUNT", "T_SAL_ORDERENTRY", 4, "FENTRYID"));
            Assert.Equal(secondAmount, Number("F_INVOICEAMOUNT", "T_SAL_ORDER", 3));
        }

        [Fact]
        public void RedInvoiceUnauditLeavesTheBlueInvoicesOtherEntriesAlone()
        {
            // Entry 802 of invoice 800 traces to order entry 4, but red invoice 900 links only to
            // entry 801, so entry 4 must stay at 4.
            Row("T_IV_SALESICENTRY", "FENTRYID", 802, "FID", 800, "FPRICEQTY", 4, "FALLAMOUNTFOR", 400);
            Row("T_IV_SALESICENTRY_LK", "FENTRYID", 802, "FSTABLENAME", "T_AR_RECEIVABLEENTRY", "FSBILLID", 32, "FSID", 33);

            Host.RunOperation("IV_SALESIC", "UnAudit", "900");

            Assert.Equal(6m, Number("F_INVOICEQTY", "T_SAL_ORDERENTRY", 2, "FENTRYID"));
            Assert.Equal(4m, Number("F_INVOICEQTY", "T_SAL_ORDERENTRY", 4, "FENTRYID"));
        }
    }
}
