/*
 * Tests how auditing production material lists, production orders, outsourcing requisitions and
 * outsourcing material lists rewrites the lines of a list. The constructor seeds organisations 1
 * and 2, departments 1 and 2, and four stocks with ids 1 to 4. List builds a production list whose
 * line fid+i sits in stock i, so the flags expected on each line depend on its stock. The workshop
 * and the organisation decide whether a list gets the per-stock rules or has every line marked as
 * a key component.
 */
using System;
using Xunit;

namespace Tests
{
    public class MaterialListTests : DbTest
    {
        public MaterialListTests()
        {
            Row("T_ORG_ORGANIZATIONS_L", "FORGID", 1, "FNAME", "珠海派诺");
            Row("T_ORG_ORGANIZATIONS_L", "FORGID", 2, "FNAME", "其他组织");
            Row("T_BD_DEPARTMENT_L", "FDEPTID", 1, "FNAME", "组装测试包装车间");
            Row("T_BD_DEPARTMENT_L", "FDEPTID", 2, "FNAME", "焊接车间");
            string[] stocks = { "半成品仓", "包材仓", "包装结构件仓", "原材料仓" };
            for (int i = 0; i < stocks.Length; i++)
            {
                Row("T_BD_STOCK", "FSTOCKID", i + 1);
                Row("T_BD_STOCK_L", "FSTOCKID", i + 1, "FNAME", stocks[i]);
            }
        }

        /// <summary>List fid with lines fid+1..fid+4 in the four stocks.</summary>
        private static void List(int fid, int workshop, int org, int moId = 0, int moEntryId = 0)
        {
            Row("T_PRD_PPBOM", "FID", fid, "FWORKSHOPID", workshop, "FPRDORGID", org, "FMOID", moId, "FMOENTRYID", moEntryId);
            for (int i = 1; i <= 4; i++)
            {
                Row("T_PRD_PPBOMENTRY_C", "FENTRYID", fid + i, "FID", fid, "FSTOCKID", i);
            }
        }

        private static object Line(string column, int entryId)
        {
            return Value("SELECT " + column + " AS V FROM T_PRD_PPBOMENTRY_C WHERE FENTRYID = @p0", entryId);
        }

        private static void AssertStockRules(int fid, bool stockChanges)
        {
            // The expected values carry the column's stored type, strings for flags and long for
            // ids, because Assert.Equal compares the boxed objects with Equals.
            Assert.Equal("1", Line("FISKEYCOMPONENT", fid + 1));
            Assert.Equal("7", Line("FISSUETYPE", fid + 2));
            Assert.Equal("4", Line("FISSUETYPE", fid + 3));
            Assert.Equal("3", Line("FBACKFLUSHTYPE", fid + 3));
            Assert.Equal(1L, Line("FSRCTRANSORGID", fid + 3));
            // With stockChanges set, the stock 3 line has its stock moved and stock 3 recorded as
            // its source. Without it, its stock stays 3 and its source stays 0.
            Assert.Equal(stockChanges ? 3L : 0L, Line("FSRCTRANSSTOCKID", fid + 3));
            Assert.Equal(stockChanges ? 1442951L : 3L, Line("FSTOCKID", fid + 3));
            Assert.Equal("0", Line("FISKEYCOMPONENT", fid + 4));
            Assert.Equal("1", Line("FISSUETYPE", fid + 4));
            Assert.Equal(4L, Line("FSTOCKID", fid + 4));
        }

        [Fact]
        public void ListAuditAppliesTheStockRulesAndTheEffectiveDate()
        {
            List(400, 1, 1);

            Host.RunOperation("PRD_PPBOM", "Audit", "400");

            AssertStockRules(400, true);
            // On this path the first and last lines both get today's date as their effective date.
            Assert.Equal(DateTime.Today, Line("FEFFECTIVEDATE", 401));
            Assert.Equal(DateTime.Today, Line("FEFFECTIVEDATE", 404));
        }

        [Fact]
        public void ListAuditMarksEveryLineOfAWeldingListOfTheOrganisationOnly()
        {
            List(400, 2, 1);
            List(410, 2, 2);

            // Both lists are in workshop 2. Only list 400 of organisation 1 has every line marked,
            // and list 410 of organisation 2 has none. This path writes no effective date.
            Host.RunOperation("PRD_PPBOM", "Audit", "400", "410");

            Assert.Equal(1m, Number("MIN(FISKEYCOMPONENT)", "T_PRD_PPBOMENTRY_C", 400));
            Assert.Equal(0m, Number("MAX(FISKEYCOMPONENT)", "T_PRD_PPBOMENTRY_C", 410));
            Assert.Null(Line("FEFFECTIVEDATE", 401));
        }

        [Fact]
        public void OrderAuditAppliesTheRulesToTheListOfEachEntry()
        {
            Row("T_PRD_MO", "FID", 300);
            Row("T_PRD_MOENTRY", "FENTRYID", 301, "FID", 300);
            Row("T_PRD_MOENTRY", "FENTRYID", 302, "FID", 300);
            List(400, 1, 1, 300, 301);
            List(410, 2, 1, 300, 302);

            // The lists are tied to order 300 through FMOID and FMOENTRYID. List 400, in workshop
            // 1, gets the rules but keeps stock 3, while list 410, in workshop 2, gets every line
            // marked.
            Host.RunOperation("PRD_MO", "Audit", "300");

            AssertStockRules(400, false);
            Assert.Equal(1m, Number("MIN(FISKEYCOMPONENT)", "T_PRD_PPBOMENTRY_C", 410));
        }

        private static void OutsourcingList(int fid, int org, int reqEntryId)
        {
            Row("T_SUB_PPBOM", "FID", fid, "FSUBORGID", org, "FSUBREQID", 600, "FSUBREQENTRYID", reqEntryId);
            Row("T_SUB_PPBOMENTRY_C", "FENTRYID", fid + 1, "FID", fid);
            Row("T_SUB_PPBOMENTRY_C", "FENTRYID", fid + 2, "FID", fid);
        }

        [Theory]
        [InlineData("SUB_SUBREQORDER", "600")]
        [InlineData("SUB_PPBOM", "720,700,710")]
        public void OutsourcingAuditsMarkEveryLineOfTheOrganisationsList(string formId, string ids)
        {
            Row("T_SUB_REQORDER", "FID", 600);
            Row("T_SUB_REQORDERENTRY", "FENTRYID", 601, "FID", 600);
            Row("T_SUB_REQORDERENTRY", "FENTRYID", 602, "FID", 600);
            Row("T_SUB_REQORDERENTRY", "FENTRYID", 603, "FID", 600);
            // List 700 belongs to organisation 1, list 710 to organisation 2, and list 720 to
            // organisation 3 with no requisition entry. Only 700 is expected to be marked,
            // whichever form is audited.
            OutsourcingList(700, 1, 601);
            OutsourcingList(710, 2, 602);
            OutsourcingList(720, 3, 0);

            Host.RunOperation(formId, "Audit", ids.Split(','));

            Assert.Equal(1m, Number("MIN(FISKEYCOMPONENT)", "T_SUB_PPBOMENTRY_C", 700));
            Assert.Equal(0m, Number("MAX(FISKEYCOMPONENT)", "T_SUB_PPBOMENTRY_C", 710));
        }
    }
}
