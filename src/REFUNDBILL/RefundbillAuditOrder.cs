/*
 * After a refund bill is audited, this looks up the sales orders it refers to by the bill Id. For
 * each row, it passes the FOrderNo and FALLAMOUNTFOR_D values to UpdateOrderF_AMOUNTNew.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.DataEntity.Metadata.BusinessEntity.Basic;
using Kingdee.BOS.Orm.DataEntity;
using GZ_RennoLix_ORDER.SqlManage;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Orm.MetaModel;
using Kingdee.BOS.Util;
using System.ComponentModel;
using Kingdee.BOS.Core.Enums;

namespace GZ_RennoLix_ORDER.REFUNDBILL
{
    [Description("服务插件：收款退款单审核后反写销售订单表头累计核销字段"), HotUpdate]
    public class RefundbillAuditOrder : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// This is the after-transaction hook, so the refund's audit is already saved. It runs once
        /// per selected bill.
        /// </summary>
        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            base.AfterExecuteOperationTransaction(e);
            foreach (ExtendedDataEntity selectedRow in e.SelectedRows)
            {
                DynamicObject dataEntity = selectedRow.DataEntity;
                // Unlike the receipt plug-ins, refunds use a single query with different column
                // names.
                DynamicObjectCollection orderLinks = SqlManage.SqlManage.GetREFUNDBILLFSRCBILLNOS(this.Context, Convert.ToString(dataEntity["Id"]));
                if (orderLinks.Count > 0)
                {
                    foreach (DynamicObject i in orderLinks)
                    {
                        // Both values go as strings. A null in either column makes ToString throw
                        // for this row.
                        SqlManage.SqlManage.UpdateOrderF_AMOUNTNew(this.Context, i["FOrderNo"].ToString(), i["FALLAMOUNTFOR_D"].ToString());
                    }
                }
            }
        }
    }
}
