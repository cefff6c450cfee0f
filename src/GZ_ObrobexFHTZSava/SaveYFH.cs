/*
 * Before a bill is saved, and only when its sales range value is "GX", sets the F_SFYFH flag to
 * yes or no and stamps F_VRYF_Date_83g with the save time. The flag comes from the receipt
 * conditions of the sales order named in the first entry row's source bill number. Prepayment
 * conditions compare that order's total with its summed advance amounts. Payment-before-delivery
 * conditions compare the total with this bill's amount plus the amounts of the order's other
 * delivery notices. Every matching condition row writes the same two fields, so the last one
 * processed decides them.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace GZ_ObrobexFHTZSava
{
    [Description("保存前触发，以收款条件和发货金额做判断01")]
    [HotUpdate]
    public class SaveYFH : AbstractBillPlugIn
    {
        /// <summary>
        /// Order total used by both checks; it is assigned only when the order row is found,
        /// otherwise it keeps the value it already held.
        /// </summary>
        private double F_Amount;
        /// <summary>
        /// Taken again at each save, so the stamp is the time of that save.
        /// </summary>
        private DateTime now;

        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            now = DateTime.Now;
            //获取销售模式销售_BULK大货销售_INQUIRY询价
           var F_SalesRange= this.View.Model.GetValue("F_SalesRange");
            if (F_SalesRange.ToString() == "GX")
            {
                // Source order number from entry row 0; every query below is keyed on it.
                var srcBillNo = this.View.Model.GetValue("FSrcBillNo",0);
                string sql = "SELECT F_AMOUNT FROM T_SAL_ORDER WHERE FBILLNO = @FBillNo";
                var result = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, new SqlParam("@FBillNo", KDDbType.String, srcBillNo.ToString()));
                if (result.Count != 0)
                {
                    F_Amount = Convert.ToDouble(result[0]["F_AMOUNT"]);//订单总金额
                }
                //结算条件
                string sql1 = "SELECT ISNULL(t3.FNAME,'') AS FNAME FROM T_SAL_ORDER t1 LEFT JOIN T_SAL_ORDERPLAN t2 on t1.FID = t2.FID LEFT JOIN T_BD_RECCONDITION_L t3 on t3.FID = t2.F_RecConditionId  Where t1.FBILLNO = @FBillNo";
                // One row per order plan row; because of the LEFT JOINs a plan row without a
                // condition comes back with an empty name, which the loop skips.
                var result1 = DBUtils.ExecuteDynamicObject(this.Context, sql1, null, null, CommandType.Text, new SqlParam("@FBillNo", KDDbType.String, srcBillNo.ToString()));
                foreach (var item in result1)
                {
                    if (item["FNAME"].ToString() == "")
                    {
                        continue;
                    }
                    // A name containing both markers runs both checks, and the second check's
                    // result overwrites the first.
                    if (item["FNAME"].ToString().Contains("预付"))
                    {
                        // Sums advance amounts over all prepayment plan rows of the order, so the
                        // sum is the same for every matching row and is recomputed for each one.
                        // Example: order total 1000 and advance sum 300 give 1000 < 300 false, so
                        // the flag becomes no.
                        string sql2 = "SELECT SUM(t1.FRecAdvanceAmount) AS FRecAdvanceAmount FROM T_SAL_ORDERPLAN t1 LEFT JOIN T_SAL_ORDER t2 on t1.FID = t2.FID LEFT JOIN T_BD_RECCONDITION_L t3 on t3.FID = t1.F_RECCONDITIONID WHERE t2.FBILLNO = @FBillNo AND t3.FNAME like '%预付%'";
                        var result2 = DBUtils.ExecuteDynamicObject(this.Context, sql2, null, null, CommandType.Text, new SqlParam("@FBillNo", KDDbType.String, srcBillNo.ToString()));
                        if (result2.Count != 0)
                        {
                            double FRecAdvanceAmount = Convert.ToDouble(result2[0]["FRecAdvanceAmount"]);//预收比例金额
                            if (F_Amount < FRecAdvanceAmount)
                            {
                                this.View.Model.SetValue("F_SFYFH", "是");
                                this.View.Model.SetValue("F_VRYF_Date_83g", now);
                                this.View.UpdateView();
                            }
                            else
                            {
                                this.View.Model.SetValue("F_SFYFH", "否");
                                this.View.Model.SetValue("F_VRYF_Date_83g", now);
                                this.View.UpdateView();
                            }
                        }
                    }
                    if (item["FNAME"].ToString().Contains("款到发货"))
                    {
                        // Uses the amount currently on the form, including unsaved edits.
                        double FBillAllAmount1 = Convert.ToDouble(this.View.Model.GetValue("FBillAllAmount"));//当前发货通知单价税合计
                        string sql2;
                        SqlParam[] sqlParams;
                        // A bill without a number is taken as not yet stored, so no stored row of
                        // its own needs excluding. A stored bill excludes its own FID so its saved
                        // amount is not counted alongside the form value.
                        if (ObjectUtils.IsNullOrEmpty(this.View.Model.GetValue("FBillNo")))
                        {
                            sql2 = "SELECT ISNULL(SUM(t1.FBillAllAmount),0) FBillAllAmount FROM T_SAL_DELIVERYNOTICEFIN t1 WHERE t1.FID IN (SELECT t2.FID FROM T_SAL_DELIVERYNOTICEENTRY t2 WHERE t2.FSRCBILLNO = @FBillNo) And t1.FID != 0";
                            sqlParams = new SqlParam[] { new SqlParam("@FBillNo", KDDbType.String, srcBillNo.ToString()) };
                        }
                        else
                        {
                            string Id = this.View.Model.DataObject["Id"].ToString();//当前发货通知单主键Id
                            sql2 = "SELECT ISNULL(SUM(t1.FBillAllAmount),0) FBillAllAmount FROM T_SAL_DELIVERYNOTICEFIN t1 WHERE t1.FID IN (SELECT t2.FID FROM T_SAL_DELIVERYNOTICEENTRY t2 WHERE t2.FSRCBILLNO = @FBillNo) And t1.FID != @FID";
                            sqlParams = new SqlParam[] { new SqlParam("@FBillNo", KDDbType.String, srcBillNo.ToString()), new SqlParam("@FID", KDDbType.String, Id) };
                        }
                       
                        // Because of ISNULL, SUM yields one row (0 when nothing matches). Example:
                        // total 1000, other notices 600, current 500 give 1000 < 1100, so the flag
                        // becomes yes.
                        var result2 = DBUtils.ExecuteDynamicObject(this.Context, sql2, null, null, CommandType.Text, sqlParams);
                        if (result2.Count != 0)
                        {
                            double FBillAllAmount = Convert.ToDouble(result2[0]["FBillAllAmount"]);//当前发货通知单累计价税合计
                            if (F_Amount < FBillAllAmount + FBillAllAmount1)
                            {
                                this.View.Model.SetValue("F_SFYFH", "是");
                                this.View.UpdateView();
                                this.View.Model.SetValue("F_VRYF_Date_83g", now);
                                this.View.UpdateView();
                            }
                            else
                            {
                                this.View.Model.SetValue("F_SFYFH", "否");
                                this.View.UpdateView();
                                this.View.Model.SetValue("F_VRYF_Date_83g", now);
                                this.View.UpdateView();
                            }
                        }
                    }
                }
            }
        }

    }
}
