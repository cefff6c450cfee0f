/*
 * Tests the outbound-list buttons that open a date dialog and write its date to the selected
 * outbound bills. Each test opens the SAL_OUTSTOCK list, selects bills, clicks a button, and then
 * works the dialog on top of the host. VRYF_tbButton_3 writes F_SIGNINGTIME through VRYF_QDRQ, and
 * VRYF_tbButton_5 writes F_SFSIGNATURETIME through VRYF_SFDate.
 */
using System;
using HostStandIn;
using Xunit;

namespace Tests
{
    public class OutboundListTests : DbTest
    {
        [Theory]
        [InlineData("VRYF_tbButton_3", "VRYF_QDRQ", "F_SIGNINGTIME")]
        [InlineData("VRYF_tbButton_5", "VRYF_SFDate", "F_SFSIGNATURETIME")]
        public void DialogWritesItsDateToTheSelectedBills(string button, string formId, string column)
        {
            Row("T_SAL_OUTSTOCK", "FID", 100001);
            Row("T_SAL_OUTSTOCK", "FID", 100002);
            Row("T_SAL_OUTSTOCK", "FID", 100003);
            ListView list = Host.OpenList("SAL_OUTSTOCK");
            list.Select("100001", "100002");

            list.Click(button);
            Assert.Equal(formId, Host.Top.FormId);
            Host.Top.Set("F_VRYF_Date_qtr", "2026-12-01");
            Host.Top.Click("VRYF_tbButton");
            Host.Close();

            Assert.Equal(new DateTime(2026, 12, 1), Value("SELECT " + column + " AS V FROM T_SAL_OUTSTOCK WHERE FID = @p0", 100001));
            Assert.Equal(new DateTime(2026, 12, 1), Value("SELECT " + column + " AS V FROM T_SAL_OUTSTOCK WHERE FID = @p0", 100002));
            // Bill 100003 was not selected, so its column must stay null.
            Assert.Null(Value("SELECT " + column + " AS V FROM T_SAL_OUTSTOCK WHERE FID = @p0", 100003));
            Assert.Contains("更新成功", Output);
            Assert.Contains("列表已刷新: SAL_OUTSTOCK", Output);
            // Once the dialog closes, the list is refreshed and is back on top.
            Assert.Same(list, Host.Top);
        }

        [Theory]
        [InlineData("VRYF_tbButton_3", "F_SIGNINGTIME")]
        [InlineData("VRYF_tbButton_5", "F_SFSIGNATURETIME")]
        public void AClickWithNoDateChosenLeavesTheBillsAlone(string button, string column)
        {
            // The bill starts with a date, so an unchanged value shows that the confirm click did
            // nothing when no date was set.
            Row("T_SAL_OUTSTOCK", "FID", 100001, column, "2026-11-01");
            ListView list = Host.OpenList("SAL_OUTSTOCK");
            list.Select("100001");

            list.Click(button);
            Host.Top.Click("VRYF_tbButton");

            Assert.Equal(new DateTime(2026, 11, 1), Value("SELECT " + column + " AS V FROM T_SAL_OUTSTOCK WHERE FID = @p0", 100001));
            Assert.DoesNotContain("更新成功", Output);
        }

        [Fact]
        public void AClickWithNothingSelectedOpensNoForm()
        {
            ListView list = Host.OpenList("SAL_OUTSTOCK");

            // With nothing selected, a message is written and no dialog opens.
            list.Click("VRYF_tbButton_3");

            Assert.Contains("列表中的销售出库单没有被选中", Output);
            Assert.Same(list, Host.Top);
        }
    }
}
