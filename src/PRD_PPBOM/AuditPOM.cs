/*
 * Before each selected production material list is audited, this rewrites its detail rows through
 * SqlManage calls when the organization name on the bill matches a fixed value. For the workshop
 * held in G_workshop, it reads the bill's stock lines. Depending on the warehouse name, it sets
 * the key-component flag, the issue type, or the issue and backflush types together with both
 * warehouses. It then runs one update for the whole bill. A separate check applies a bill-wide
 * key-component update for three other workshop names. Every lookup is keyed on the bill's ID, and
 * every branch reads only row 0 of the workshop query.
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

namespace GZ_RennoLix_ORDER.PRD_PPBOM
{
    [Description("服务插件1：生产用料清单审核触发,根据生产车间||生产组织,修改生产用料清单明细行"), HotUpdate]
    public class AuditPOM : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// This runs once for each row the user selected, in the hook before the audit transaction.
        /// As a result, these SQL writes are issued ahead of the audit's own save.
        /// </summary>
        public override void BeforeExecuteOperationTransaction(BeforeExecuteOperationTransaction e)
        {
            base.BeforeExecuteOperationTransaction(e);
            foreach (ExtendedDataEntity selectedRow in e.SelectedRows)
            {
                // 生产车间
                string  G_workshop = "组装测试包装车间";
                DynamicObject dataEntity = selectedRow.DataEntity;
                // Row 0 must exist. If the query returns no rows, indexing [0] throws and the
                // audit operation stops. Both branches below read its OEGFNAME and FNAME columns.
                DynamicObjectCollection workshops= SqlManage.SqlManage.GetPRD_PPBOMFWorkshopID(this.Context, Convert.ToString(dataEntity["ID"]));
                if (workshops[0]["OEGFNAME"].ToString() == "珠海派诺")
                {
                    // Runs the same query as workshops again; the result is the same rows.
                    DynamicObjectCollection workshopsAgain = SqlManage.SqlManage.GetPRD_PPBOMFWorkshopID(this.Context, Convert.ToString(dataEntity["ID"]));
                    if (workshopsAgain[0]["FNAME"].ToString() == G_workshop)
                    {
                        // Stock lines are fetched by the FID taken from the workshop row, not by
                        // dataEntity["ID"] directly.
                        DynamicObjectCollection stockLines = SqlManage.SqlManage.GetPRD_PPBOMFStockID(this.Context, Convert.ToString(workshopsAgain[0]["FID"]));
                        foreach (DynamicObject i in stockLines)
                        {
                            // These are separate ifs, but one FNAME value can match at most one of
                            // the literal names. So each stock line gets at most one kind of
                            // update, and lines with other names are left untouched.
                            if (i["FNAME"].ToString() == "半成品仓")
                            {
                                SqlManage.SqlManage.UpdatePRD_PPBOMFIsKeyComponent(this.Context, Convert.ToString(i["FENTRYID"]));
                            }
                            if (i["FNAME"].ToString() == "包材仓")
                            {
                                SqlManage.SqlManage.UpdatePRD_PPBOMFIssueType(this.Context, Convert.ToString(i["FENTRYID"]));
                            }
                            if (i["FNAME"].ToString() == "包装结构件仓"
                                || i["FNAME"].ToString() == "装配结构件仓")
                            {
                                // Only this branch also passes the production organization, taken
                                // from FPrdOrgId on the workshop row, besides the entry id.
                                SqlManage.SqlManage.UpdatePRD_PPBOMFIssueTypeAndFBackFlushType(this.Context, Convert.ToString(i["FENTRYID"]),Convert.ToString(workshopsAgain[0]["FPrdOrgId"]));
                                SqlManage.SqlManage.UpdateFSRCTRANSSTOCKID(this.Context, Convert.ToString(i["FENTRYID"]));//更新领料仓库为包装结构件仓||装配结构件仓
                                SqlManage.SqlManage.UpdateFSTOCKID(this.Context, Convert.ToString(i["FENTRYID"]));//更新补料仓库为包装结构件仓||装配结构件仓
                            }
                        }
                        // This bill-level update runs once, after every stock line has been
                        // handled, and it keys on dataEntity["Id"].
                        SqlManage.SqlManage.UpdatePRD_PPBOMLIkeM(this.Context, Convert.ToString(dataEntity["Id"]));
                    }
                }
                // This check is not nested in the one above, so a bill that went through the
                // G_workshop branch is tested again here. The workshop names compared below come
                // from the first query's row 0.
                DynamicObjectCollection workshopsForList = SqlManage.SqlManage.GetPRD_PPBOMFWorkshopID(this.Context, Convert.ToString(dataEntity["ID"]));
                if (workshopsForList[0]["OEGFNAME"].ToString() == "珠海派诺")
                {
                    if ((workshops[0]["FNAME"].ToString() == "焊接车间")
                    || (workshops[0]["FNAME"].ToString() == "贴片车间")
                    || (workshops[0]["FNAME"].ToString() == "储能车间"))
                    {
                        // Unlike the per-entry updates above, this call is keyed on the bill FID
                        // and covers the bill as a whole.
                        SqlManage.SqlManage.UpdatePRD_PPBOMFIDFIsKeyComponent(this.Context, workshops[0]["FID"].ToString());    
                    }
                }
            }
        }
    }
}
