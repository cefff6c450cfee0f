/*
 * Tests how saving a delivery notice fills the flag F_SFYFH and the date F_VRYF_Date_83g against
 * sales order XSDD001 of 10000. Order seeds the order and its payment plan line, and Notice adds
 * stored notices on the same order. Save fills a form and saves it, and the test then reads the
 * flag from its model.
 */
using System;
using HostStandIn;
using Xunit;

namespace Tests
{
    public class DeliveryNoticeTests : DbTest
    {
        /// <summary>Order XSDD001 of 10000 with one payment plan line of that receipt condition and advance.</summary>
        private static void Order(string condition, decimal advance)
        {
            Row("T_SAL_ORDER", "FID", 1, "FBILLNO", "XSDD001", "F_AMOUNT", 10000);
            Row("T_BD_RECCONDITION_L", "FID", 5, "FNAME", condition);
            Row("T_SAL_ORDERPLAN", "FENTRYID", 2, "FID", 1, "F_RECCONDITIONID", 5, "FRECADVANCEAMOUNT", advance);
        }

        /// <summary>
        /// Each notice gets two entries, so counting a notice once per entry would double its
        /// total, with 7000 becoming 14000.
        /// </summary>
        private static void Notice(int fid, decimal amount)
        {
            Row("T_SAL_DELIVERYNOTICEFIN", "FID", fid, "FBILLALLAMOUNT", amount);
            Row("T_SAL_DELIVERYNOTICEENTRY", "FENTRYID", fid + 1, "FID", fid, "FSRCBILLNO", "XSDD001");
            Row("T_SAL_DELIVERYNOTICEENTRY", "FENTRYID", fid + 2, "FID", fid, "FSRCBILLNO", "XSDD001");
        }

        private FormView Save(string salesRange, decimal amount, string billNo = null, int id = 0)
        {
            FormView notice = Host.OpenForm("SAL_DELIVERYNOTICE");
            notice.Set("F_SalesRange", salesRange);
            notice.Model.SetValue("FSrcBillNo", "XSDD001", 0);
            notice.Set("FBillAllAmount", amount);
            if (billNo != null)
            {
                notice.Set("FBillNo", billNo);
                notice.Set("Id", id);
            }
            notice.Save();
            return notice;
        }

        /// <summary>
        /// An advance of 12000 against an order of 10000 gives 是, while an advance equal to the
        /// order gives 否, so equality is not enough.
        /// </summary>
        [Theory]
        [InlineData(12000, "是")]
        [InlineData(10000, "否")]
        public void AdvanceConditionComparesTheAdvanceWithTheOrder(decimal advance, string flag)
        {
            Order("30%预付", advance);

            FormView notice = Save("GX", 0);

            Assert.Equal(flag, notice.Model.GetValue("F_SFYFH"));
            Assert.IsType<DateTime>(notice.Model.GetValue("F_VRYF_Date_83g"));
            Assert.Contains("F_SFYFH = " + flag, Output);
        }

        [Fact]
        public void PaymentBeforeDeliveryAddsTheOtherNoticesToThisOne()
        {
            Order("款到发货", 0);
            Notice(50, 7000);

            // The stored 7000 plus this notice's 4000 makes 11000, which is over 10000, so the
            // flag is 是.
            Assert.Equal("是", Save("GX", 4000).Model.GetValue("F_SFYFH"));
        }

        [Fact]
        public void ASavedNoticeDoesNotCountItsOwnStoredTotalTwice()
        {
            Order("款到发货", 0);
            Notice(50, 7000);
            Notice(60, 2000);

            // Notice 60 is saved again: 7000 + 2000 = 9000 gives 否, whereas adding its stored 2000
            // a second time would reach 11000 and give 是.
            Assert.Equal("否", Save("GX", 2000, "FHTZ001", 60).Model.GetValue("F_SFYFH"));
        }

        [Fact]
        public void OtherSalesRangesLeaveTheFlagEmpty()
        {
            Order("款到发货", 0);
            Notice(50, 7000);

            // BULK leaves both fields unset, although 7000 + 4000 would exceed the order.
            FormView notice = Save("BULK", 4000);

            Assert.Null(notice.Model.GetValue("F_SFYFH"));
            Assert.Null(notice.Model.GetValue("F_VRYF_Date_83g"));
        }
    }
}
