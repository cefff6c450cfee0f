/*
 * Checks that a sales order line's F_NOTOUTQTY is recomputed when outbound and return bills are
 * audited and unaudited. Each test seeds rows and runs the operations through the host. After each
 * step it reads the quantity back.
 */
using Xunit;

namespace Tests
{
    public class StockTests : DbTest
    {
        private static void Order(int entryId, decimal qty)
        {
            // A fresh order line starts with nothing shipped, so F_NOTOUTQTY equals FQTY.
            Row("T_SAL_ORDERENTRY", "FENTRYID", entryId, "FID", 1, "FQTY", qty, "F_NOTOUTQTY", qty);
        }

        private static void Outbound(int fid, int entryId, int orderEntryId, decimal qty)
        {
            Row("T_SAL_OUTSTOCKENTRY", "FENTRYID", entryId, "FID", fid, "FREALQTY", qty);
            // The link to the order line lives in the _R table, while return entries carry
            // FSOENTRYID directly.
            Row("T_SAL_OUTSTOCKENTRY_R", "FENTRYID", entryId, "FID", fid, "FSOENTRYID", orderEntryId);
        }

        [Fact]
        public void AuditsRecalculateTheNotShippedQuantity()
        {
            Order(2, 10);
            Row("T_SAL_OUTSTOCK", "FID", 100001);
            Outbound(100001, 100011, 2, 4);
            Row("T_SAL_RETURNSTOCK", "FID", 200001);
            Row("T_SAL_RETURNSTOCKENTRY", "FENTRYID", 200011, "FID", 200001, "FREALQTY", 1, "FSOENTRYID", 2);

            Host.RunOperation("SAL_OUTSTOCK", "Audit", "100001");
            // 10 ordered − 4 shipped = 6.
            Assert.Equal(6m, Number("F_NOTOUTQTY", "T_SAL_ORDERENTRY", 2, "FENTRYID"));

            Host.RunOperation("SAL_RETURNSTOCK", "Audit", "200001");
            // The returned 1 counts as not shipped again: 6 + 1 = 7.
            Assert.Equal(7m, Number("F_NOTOUTQTY", "T_SAL_ORDERENTRY", 2, "FENTRYID"));

            Host.RunOperation("SAL_RETURNSTOCK", "UnAudit", "200001");
            // Unauditing both bills in reverse order brings the line back to its full 10.
            Host.RunOperation("SAL_OUTSTOCK", "UnAudit", "100001");
            Assert.Equal(10m, Number("F_NOTOUTQTY", "T_SAL_ORDERENTRY", 2, "FENTRYID"));
        }

        [Fact]
        public void ABillFromTwoOrderLinesRecalculatesBoth()
        {
            Order(2, 10);
            Order(3, 5);
            Row("T_SAL_OUTSTOCK", "FID", 100001);
            Outbound(100001, 100011, 2, 4);
            Outbound(100001, 100012, 3, 5);

            // One audit updates both linked lines: 10 − 4 = 6 and 5 − 5 = 0.
            Host.RunOperation("SAL_OUTSTOCK", "Audit", "100001");

            Assert.Equal(6m, Number("F_NOTOUTQTY", "T_SAL_ORDERENTRY", 2, "FENTRYID"));
            Assert.Equal(0m, Number("F_NOTOUTQTY", "T_SAL_ORDERENTRY", 3, "FENTRYID"));
        }
    }
}
