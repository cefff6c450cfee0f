/*
 * After the operation's transaction step, takes each selected bill's ID, asks
 * GETRETURNSTOCKSal_ORDERFidAndFentryid for matching rows and runs UpdateSal_OrderF_notoutQty once
 * for each returned FENTRYID. No operation type is checked, so every operation the plug-in is
 * bound to follows this same path.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;


namespace GZ_RennoLix_ORDER.SAL_RETURNSTOCK
{
    [Description("审核服务插件：销售退货单审核和反审核反写销售订单明细新旧系统未出库数量#字段")]
    [HotUpdate]
    public class AuditSal_Order : AbstractOperationServicePlugIn
    {


        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            base.AfterExecuteOperationTransaction(e);

            foreach (ExtendedDataEntity dataEntity in e.SelectedRows)
            {
                DynamicObject Data = dataEntity.DataEntity;   
                DynamicObjectCollection resultDataOrder = GZ_RennoLix_ORDER.SqlManage.SqlManage.GETRETURNSTOCKSal_ORDERFidAndFentryid(this.Context, Convert.ToString(Data["ID"]));
                // A bill with no matching rows is skipped; one with three rows costs one lookup
                // plus three procedure calls.
                if (resultDataOrder.Count != 0)
                {
                    // 遍历匹配关系   
                    foreach (var item in resultDataOrder)
                    {
                        GZ_RennoLix_ORDER.SqlManage.SqlManage.UpdateSal_OrderF_notoutQty(this.Context, Convert.ToString(item["FENTRYID"]));
                    }

                }

            }


        }
    }
}
