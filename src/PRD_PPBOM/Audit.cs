/*
 * On audit of each selected bill, looks up FID/FENTRYID rows for the bill's Id and, for each row,
 * reads workshop data and applies SqlManage updates to material list entries. Two independent
 * checks run per row. When the workshop name equals one fixed workshop, each stock row is matched
 * by warehouse name and routed to one of three update calls. Separately, when both the
 * organization name and the workshop name match fixed values, a single update keyed by FID runs.
 * All reads and writes go through SqlManage with the plug-in's Context.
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

namespace GZ_RennoLix_ORDER.PRD_PPBOM
{
    [Description("服务插件：生产订单审核触发,根据生产车间||生产组织,修改生产用料清单明细行")]
    [HotUpdate]
    public class Audit : AbstractOperationServicePlugIn
    {
        public override void BeforeExecuteOperationTransaction(BeforeExecuteOperationTransaction e)
        {
            base.BeforeExecuteOperationTransaction(e);
            // Each selected bill is handled on its own; a bill whose Id returns no rows is left
            // unchanged.
            foreach (ExtendedDataEntity dataEntity in e.SelectedRows) 
            {
                DynamicObject bill = dataEntity.DataEntity;
                DynamicObjectCollection documentInfos = SqlManage.SqlManage.GetPRD_MOFIDAndFENTRYID(Context, Convert.ToString(bill["Id"]));
                if (documentInfos.Count > 0) 
                {
                    string workshopName = "组装测试包装车间";
                    foreach (var item in documentInfos)
                    {
                        DynamicObjectCollection sources = SqlManage.SqlManage.GetPRD_PPBOMFWorkshopID(Context, Convert.ToString(item["FID"]), Convert.ToString(item["FENTRYID"]));
                        // Only the first returned row is compared, and that row's FID, not the
                        // order's, keys the stock query below.
                        if (sources[0]["FNAME"].ToString() == workshopName) 
                        {
                            DynamicObjectCollection sources2 = SqlManage.SqlManage.GetPRD_PPBOMFStockID(Context, Convert.ToString(sources[0]["FID"]));
                            foreach (var item2 in sources2) 
                            {
                                // The three name checks are separate ifs rather than else-if, but
                                // a row has a single FNAME and the names differ, so at most one
                                // update runs per stock row.
                                if (item2["FNAME"].ToString() == "半成品仓") 
                                {
                                    SqlManage.SqlManage.UpdatePRD_PPBOMFIsKeyComponent(Context, Convert.ToString(item2["FENTRYID"]));
                                }
                                if (item2["FNAME"].ToString() == "包材仓")
                                {
                                    SqlManage.SqlManage.UpdatePRD_PPBOMFIssueType(Context, Convert.ToString(item2["FENTRYID"]));
                                }
                                if (item2["FNAME"].ToString() == "包装结构件仓" || item2["FNAME"].ToString() == "装配结构件仓")
                                {
                                    // This is the only call that also passes the organization id,
                                    // which is taken from the workshop row and not from the stock
                                    // row.
                                    SqlManage.SqlManage.UpdatePRD_PPBOMFIssueTypeAndFBackFlushType(Context, Convert.ToString(item2["FENTRYID"]), Convert.ToString(sources[0]["FPrdOrgId"]));
                                }
                            }
                        }
                        /*第二个逻辑*/
                        DynamicObjectCollection sources3 = SqlManage.SqlManage.GetPRD_PPBOMFWorkshopID(Context, Convert.ToString(item["FID"]), Convert.ToString(item["FENTRYID"]));
                        // The second check queries the same FID/FENTRYID again and runs whatever
                        // the first check found.
                        if (sources3[0]["OEGFNAME"].ToString() == "珠海派诺") /*判断生产组织*/
                        {
                            // Any one of three workshop names qualifies; the update is keyed by
                            // FID only, so entries that resolve to the same FID run it again.
                            if (sources3[0]["FNAME"].ToString() == "焊接车间" || sources3[0]["FNAME"].ToString() == "贴片车间" || sources3[0]["FNAME"].ToString() == "储能车间")
                            {
                                SqlManage.SqlManage.UpdatePRD_PPBOMFIDFIsKeyComponent(Context, sources3[0]["FID"].ToString());
                            }
                        }
                    }
                }
            }
        }

    }
}
