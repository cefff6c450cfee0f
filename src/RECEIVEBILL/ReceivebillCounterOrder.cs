/*
 * After a receipt bill is un-audited, this runs the same two queries keyed on the bill Id that
 * ReceivebillAuditOrder runs. Each order number and amount pair goes to UpdateOrderF_AMOUNTOld
 * instead of the New variant.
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

namespace GZ_RennoLix_ORDER.RECEIVEBILL
{
    [Description("服务插件：收款单反审核后反写销售订单表头累计核销字段"), HotUpdate]
    public class ReceivebillCounterOrder : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// This runs after the un-audit transaction, once for each selected receipt bill, and reads
        /// the rows linked to the bill from the database.
        /// </summary>
        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            base.AfterExecuteOperationTransaction(e);
            foreach (ExtendedDataEntity selectedRow in e.SelectedRows)
            {
                DynamicObject dataEntity = selectedRow.DataEntity;
                DynamicObjectCollection orderLinks = SqlManage.SqlManage.GetRECEIVEBILLFSRCBILLNOAndFREALRECAMOUNTFOR(this.Context, Convert.ToString(dataEntity["Id"]));
                // When there are no rows, nothing happens for this query, and the second query
                // below still runs.
                if (orderLinks.Count > 0)
                {
                    foreach (DynamicObject i in orderLinks)
                    {
                        // The amount travels as text; a null column value makes ToString throw and
                        // stops the loop.
                        SqlManage.SqlManage.UpdateOrderF_AMOUNTOld(this.Context, i["FSoorDerno"].ToString(), i["FALLAMOUNTFOR_D"].ToString());
                    }
                }
                // This query is independent of the first, so an order present in both lists is
                // updated twice.
                DynamicObjectCollection sourceBills = SqlManage.SqlManage.GetRECEIVEBILLFSRCBILLNOS(this.Context, Convert.ToString(dataEntity["Id"]));
                if (sourceBills.Count > 0)
                {
                    foreach (DynamicObject i in sourceBills)
                    {
                        SqlManage.SqlManage.UpdateOrderF_AMOUNTOld(this.Context, i["FSRCBILLNO"].ToString(), i["FREALRECAMOUNTFOR_S"].ToString());
                    }
                }
            }
        }
    }
}
