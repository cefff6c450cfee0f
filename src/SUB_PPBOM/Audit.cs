/*
 * On audit of each selected bill, looks up FID/FENTRYID rows for the bill's Id and, for each row,
 * reads the related material list row through SqlManage. When that first row's FNAME equals a
 * fixed organization name, one update keyed by its FID runs; otherwise nothing is changed for that
 * row.
 */
using System;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Util;
using System.ComponentModel;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.Orm.Metadata.FieldElement;
using Kingdee.BOS.Orm.Metadata.EntityElement;
using Kingdee.BOS.JSON;

namespace GZ_RennoLix_ORDER.SUB_PPBOM
{
    [Description("服务插件：委外订单审核触发,根据生产车间||生产组织，修改委外用料清单明细行")]
    [HotUpdate]
    public class Audit : AbstractOperationServicePlugIn
    {
        public override void BeforeExecuteOperationTransaction(BeforeExecuteOperationTransaction e)
        {
            base.BeforeExecuteOperationTransaction(e);
            foreach (ExtendedDataEntity dataEntity in e.SelectedRows)
            {
                DynamicObject bill = dataEntity.DataEntity;
                DynamicObjectCollection documentInfos = SqlManage.SqlManage.GetSUB_REQORDERFIDAndFENTRYIDS(Context, Convert.ToString(bill["Id"]));
                if (documentInfos.Count > 0)
                {
                    foreach (var item in documentInfos)
                    {
                        DynamicObjectCollection sources = SqlManage.SqlManage.GetSUB_PPBOMFSubOrgId(Context, item["FID"].ToString(), item["FENTRYID"].ToString());
                        // Only the first row returned is checked; an entry with no material list
                        // row is skipped.
                        if (sources.Count > 0 && sources[0]["FNAME"].ToString() == "珠海派诺")
                        {
                            // The update takes the FID of the looked-up row, not the entry id, so
                            // entries that resolve to the same FID run the same update again.
                            SqlManage.SqlManage.UpdateSUB_PPBOMFIsKeyComponent(Context, sources[0]["FID"].ToString());
                        }
                    }
                }
            }
        }

    }
}
