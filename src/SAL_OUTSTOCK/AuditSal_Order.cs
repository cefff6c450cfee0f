/*
 * After the operation transaction, this looks up the sales order entries linked to each selected
 * sales outbound bill, keyed on the bill ID. It calls UpdateSal_OrderF_notoutQty once per entry.
 * Only the FENTRYID travels to that call, and no quantity is computed in this class. So the same
 * code runs unchanged for whichever operation the plug-in is attached to.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Util;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using System.Web;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.Metadata.ElementService;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.DataEntity.Entity;
using GZ_RennoLix_ORDER.SqlManage;
using Kingdee.BOS.App.Data;
using GZ_RennoLix_ORDER.Common;
using System.ComponentModel;
using Kingdee.BOS.App.Core.Enums;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Orm.MetaModel;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.Log.Core.Logging;
using Kingdee.BOS.Collections;
using Kingdee.BOS.Core.Captcha.Plugin;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.NumberRule;
using System.Linq.Expressions;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.Notification;

namespace GZ_RennoLix_ORDER.SAL_OUTSTOCK
{
    [Description("审核服务插件：销售出库单审核和反审核反写销售订单明细新旧系统未出库数量#字段"), HotUpdate]
    public class AuditSal_Order : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// This runs after the transaction, once for each selected outbound bill, so the bill's new
        /// state is already saved when the order entries are refreshed.
        /// </summary>
        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            base.AfterExecuteOperationTransaction(e);
            foreach (ExtendedDataEntity selectedRow in e.SelectedRows)
            {
                DynamicObject dataEntity = selectedRow.DataEntity;
                // Rows are keyed by the outbound bill's ID. Only FENTRYID is read from them below;
                // the FID column is not used here.
                DynamicObjectCollection orderEntries = SqlManage.SqlManage.GetSal_ORderFEntryIdAndFid(this.Context, Convert.ToString(dataEntity["ID"]));
                // The != 0 test simply skips the loop for bills that have no linked entries.
                if (orderEntries.Count != 0)
                {
                    foreach (DynamicObject i in orderEntries)
                    {
                        // This is one SQL call per order entry, so a bill with 20 linked entries
                        // issues 20 updates.
                        SqlManage.SqlManage.UpdateSal_OrderF_notoutQty(this.Context, Convert.ToString(i["FENTRYID"]));
                    }
                }
            }
        }
    }
}
