/*
 * Before an invoice's unaudit transaction, reverses the invoiced quantity and amount recorded on
 * sales order entry rows. A lookup keyed on the invoice Id decides the path. When it returns rows,
 * order entries are traced through the blue invoice FID in its first row. When it returns none,
 * they are traced from the invoice itself. Each traced entry gets one reversal call.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;

namespace GZ_RennoLix_ORDER.T_IV_SALESIC
{
    [HotUpdate]
    [Description("服务插件：发票反审核时，溯源销售订单累计开票金额字段")]
    public class UnAuditS_Order : AbstractOperationServicePlugIn
    {
        public override void BeforeExecuteOperationTransaction(BeforeExecuteOperationTransaction e)
        {
            base.BeforeExecuteOperationTransaction(e);
            //获取发票信息
            foreach (var item in e.SelectedRows)
            {
                DynamicObject item1 = item.DataEntity;
                DynamicObjectCollection result = SqlManage.SqlManage.GetBlueFpFID(this.Context, Convert.ToString(item1["Id"]));
                if (result.Count > 0)
                {
                    foreach (var item2 in result)
                    {
                        // Finds the order FID, entry ID, quantity and amount to reverse through
                        // the blue invoice, not the invoice being unaudited.
                        DynamicObjectCollection result1 = SqlManage.SqlManage.GetHZFPSal_ORDERFidAndFentryid(this.Context, Convert.ToString(item2["蓝字发票FID"]));
                        if (result1.Count > 0)
                        {
                            foreach (var item3 in result1)
                            {
                                // Quantity and amount are passed as strings; reversal happens
                                // inside the transaction, before unaudit commits.
                                SqlManage.SqlManage.FalseUpSal_OrderKPJEAndKPSL(this.Context, Convert.ToString(item3["销售订单FID"]), Convert.ToString(item3["销售订单FENTRYID"]), Convert.ToString(item3["开票数量"]), Convert.ToString(item3["开票金额"]));
                            }
                        }
                        // Ends the loop after its first row, so only one blue invoice is traced.
                        break;
                    }
                }
                else
                {
                    // Path for an invoice whose Id returned no blue invoice rows; it traces
                    // entries from the invoice directly.
                    DynamicObjectCollection result2 = SqlManage.SqlManage.GetLZFPSal_ORDERFidAndFentryid(this.Context, Convert.ToString(item1["Id"]));
                    if (result2.Count > 0)
                    {
                        foreach (var item3 in result2)
                        {
                            SqlManage.SqlManage.FalseUpSal_OrderKPJEAndKPSL(this.Context, Convert.ToString(item3["销售订单FID"]), Convert.ToString(item3["销售订单FENTRYID"]), Convert.ToString(item3["开票数量"]), Convert.ToString(item3["开票金额"]));
                        }
                    }
                }
            }
        }
    }
}
