/*
 * After a receipt bill is audited, this pushes its amounts back onto the referenced sales orders.
 * Two queries keyed on the bill Id each return pairs of an order number and an amount. Every pair
 * is passed to UpdateOrderF_AMOUNTNew as strings.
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
    [Description("服务插件：收款单审核后反写销售订单表头累计核销字段"), HotUpdate]
    public class ReceivebillAuditOrder : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// The hook is AfterExecuteOperationTransaction, so the receipt's audit has already been
        /// saved when the orders are touched.
        /// </summary>
        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            base.AfterExecuteOperationTransaction(e);
            foreach (ExtendedDataEntity selectedRow in e.SelectedRows)
            {
                DynamicObject dataEntity = selectedRow.DataEntity;
                DynamicObjectCollection orderLinks = SqlManage.SqlManage.GetRECEIVEBILLFSRCBILLNOAndFREALRECAMOUNTFOR(this.Context, Convert.ToString(dataEntity["Id"]));
                // The Count test only skips the loop; a foreach over an empty collection would
                // also do nothing.
                if (orderLinks.Count > 0)
                {
                    foreach (DynamicObject i in orderLinks)
                    {
                        // A null FSoorDerno or FALLAMOUNTFOR_D makes ToString throw, which stops
                        // the remaining rows and bills.
                        SqlManage.SqlManage.UpdateOrderF_AMOUNTNew(this.Context, i["FSoorDerno"].ToString(), i["FALLAMOUNTFOR_D"].ToString());
                    }
                }
                // This second source list is handled on its own. An order number that appears in
                // both lists gets two UpdateOrderF_AMOUNTNew calls.
                DynamicObjectCollection sourceBills = SqlManage.SqlManage.GetRECEIVEBILLFSRCBILLNOS(this.Context, Convert.ToString(dataEntity["Id"]));
                if (sourceBills.Count > 0)
                {
                    foreach (DynamicObject i in sourceBills)
                    {
                        SqlManage.SqlManage.UpdateOrderF_AMOUNTNew(this.Context, i["FSRCBILLNO"].ToString(), i["FREALRECAMOUNTFOR_S"].ToString());
                    }
                }
            }
        }
    }
}
