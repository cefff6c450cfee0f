/*
 * Before the audit transaction, looks up the organisation of each selected subcontract material
 * list. When the first row's name equals a fixed organisation name, it runs an update keyed on
 * that row's FID.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System.ComponentModel;

namespace GZ_RennoLix_ORDER.SUB_PPBOM
{
    [Description("服务插件：委外用料清单审核触发,根据生产车间||生产组织，修改委外用料清单明细行")]
    [HotUpdate]
    public class AuditPOM : AbstractOperationServicePlugIn
    {
        public override void BeforeExecuteOperationTransaction(BeforeExecuteOperationTransaction e)
        {
            base.BeforeExecuteOperationTransaction(e);
            foreach (var item in e.SelectedRows)
            {
                DynamicObject item1 = item.DataEntity;
                // Keyed on the list's ID; the row's FNAME and FID drive the match and the update.
                DynamicObjectCollection result = SqlManage.SqlManage.GetSUB_PPBOMFSubOrgId(this.Context, item1["ID"].ToString());
                // Only the first row is read; a list with no organisation row is skipped.
                if (result.Count > 0 && result[0]["FNAME"].ToString() == "珠海派诺")
                {
                    // Passes the FID from the lookup row, not the entity ID.
                    SqlManage.SqlManage.UpdateSUB_PPBOMFIsKeyComponent(this.Context, result[0]["FID"].ToString());
                }
            }
        }
    }
}
