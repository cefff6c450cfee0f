/*
 * Static data-access helpers that build SQL text and run it through DBServiceHelper with the
 * caller's Context, mostly binding every argument as a string parameter. Query helpers hand back
 * the rows as a DynamicObjectCollection, GetTempModelData a DataSet, while the void update helpers
 * drop whatever the call returns. Many helpers only EXEC stored procedures by bill or entry id.
 * The invoice helpers work in steps: a procedure leaves rows in a working table, then a later
 * statement in the same or another helper reads or rewrites that table. The class has no fields,
 * so any state shared between calls lives in those tables.
 */
using System;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace GZ_RennoLix_ORDER.SqlManage
{
    /// <summary>
    /// Every SqlParam here is KDDbType.String, ids and amounts included, so the database converts
    /// the text wherever it meets a numeric column, and text that is not a number fails only when
    /// the statement runs.
    /// </summary>
    class SqlManage
    {
        /// <summary>
        /// 生产订单用
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="FID"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetPRD_MOFIDAndFENTRYID(Context ctx, string FID)
        {
            // string.Format is called with no arguments but still parses the text for format
            // items, so a literal brace added to this or any similar query throws FormatException
            // before the database is reached. The inner join gives one row per entry, and a bill
            // without entries gives none.
            string SqlStr = string.Format(@"/*dialect*/
            SELECT A.FID AS FID,B.FENTRYID AS FENTRYID
            FROM T_PRD_MO A 
            INNER JOIN T_PRD_MOENTRY B ON A.FID = B.FID
            WHERE A.FID = @FID");
            DynamicObjectCollection resultData = DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));
            return resultData;
        }

        /// <summary>
        /// 根据生产用料清单单据获取车间名称
        /// </summary>
        /// <param name="FID">单据ID</param>
        /// <returns></returns>
        public static DynamicObjectCollection GetPRD_PPBOMFWorkshopID(Context ctx, string FID)
        {
            // Inner joins drop the bill when its workshop or production organization has no name
            // row, and because no locale column is filtered, a department with names stored in two
            // languages would return two rows for one bill.
            string SqlStr = string.Format(@"/*dialect*/
            SELECT C.FNAME AS FNAME,
            A.FID AS FID,
            A.FPrdOrgId AS FPrdOrgId,
            D.FNAME AS OEGFNAME
            FROM T_PRD_PPBOM A
            INNER JOIN T_BD_DEPARTMENT_L C ON C.FDEPTID = A.FWORKSHOPID
            INNER JOIN T_ORG_ORGANIZATIONS_L D ON A.FPRDORGID = D.FORGID
            WHERE A.FID = @FID
            ");
            DynamicObjectCollection resultData = DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));
            return resultData;
        }

        /// <summary>
        /// 根据生产订单及其分录获取生产用料清单的车间名称
        /// </summary>
        /// <param name="FID">生产订单ID</param>
        /// <param name="FENTRYID">生产订单分录ID</param>
        public static DynamicObjectCollection GetPRD_PPBOMFWorkshopID(Context ctx, string FID, string FENTRYID)
        {
            // Matches through FMOID and FMOENTRYID instead of the bill's own FID, so @FID is
            // compared with FMOID here; both values must match, and a wrong entry id returns
            // nothing.
            string SqlStr = string.Format(@"/*dialect*/
            SELECT C.FNAME AS FNAME,
            A.FID AS FID,
            A.FPrdOrgId AS FPrdOrgId,
            D.FNAME AS OEGFNAME
            FROM T_PRD_PPBOM A
            INNER JOIN T_BD_DEPARTMENT_L C ON C.FDEPTID = A.FWORKSHOPID
            INNER JOIN T_ORG_ORGANIZATIONS_L D ON A.FPRDORGID = D.FORGID
            WHERE A.FMOID = @FID AND A.FMOENTRYID = @FENTRYID
            ");
            DynamicObjectCollection resultData = DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID), new SqlParam("@FENTRYID", KDDbType.String, FENTRYID));
            return resultData;
        }

        /// <summary>
        /// 根据FID查询生产用料清单的仓库名称
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetPRD_PPBOMFStockID(Context ctx, string FID)
        {
            
            // One row per entry whose FSTOCKID resolves to a stock record with a name row; entries
            // without a stock drop out through the inner joins instead of coming back with an
            // empty name.
            string SqlStr = string.Format(@"/*dialect*/
            SELECT 
            B.FENTRYID AS FENTRYID,
            CL.FNAME AS FNAME
            FROM T_PRD_PPBOM A 
            INNER JOIN T_PRD_PPBOMENTRY_C B ON A.FID = B.FID --关联生产用料清单明细表
            INNER JOIN T_BD_STOCK C ON B.FSTOCKID = C.FSTOCKID
            INNER JOIN T_BD_STOCK_L CL ON C.FSTOCKID = CL.FSTOCKID  --关联仓库信息表，获取仓库名称
            WHERE A.FID = @FID
            ");
            DynamicObjectCollection resultData = DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));
            return resultData;
        }

        /// <summary>
        /// 更新生产用料清单车间或仓库是否关键件
        /// </summary>
        public static void UpdatePRD_PPBOMFIsKeyComponent(Context ctx,string FENTRYID)
        {
            // Targets one entry by FENTRYID, while UpdatePRD_PPBOMFIDFIsKeyComponent sets the same
            // flag on all entries of a bill; an unknown entry id updates zero rows.
            string SqlStr = string.Format(@"/*dialect*/
            update T_PRD_PPBOMENTRY_C
            SET FIsKeyComponent = '1'
            WHERE FENTRYID = @FENTRYID
            ");
            DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FENTRYID", KDDbType.String, FENTRYID));
        }


        /// <summary>
        /// 更新生产用料清单领料类型
        /// </summary>
        public static void UpdatePRD_PPBOMFIssueType(Context ctx, string FENTRYID)
        {
            // Writes the fixed code '7' without reading the old value, so repeating the call
            // changes nothing further.
            string SqlStr = string.Format(@"/*dialect*/
            update T_PRD_PPBOMENTRY_C
            SET FIssueType = '7'
            WHERE FENTRYID = @FENTRYID
            ");
            DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FENTRYID", KDDbType.String, FENTRYID));
        }
        /// <summary>
        /// 更新生产用料清单车间领料类型及默认调出组织及倒冲类型
        /// </summary>
        public static void UpdatePRD_PPBOMFIssueTypeAndFBackFlushType(Context ctx, string FENTRYID,string ZZID)
        {
            // All three columns change in one statement, so an entry never holds the new issue
            // type without the new backflush type; ZZID is stored as given, with no check that the
            // organization exists.
            string SqlStr = string.Format(@"/*dialect*/
            update T_PRD_PPBOMENTRY_C
            SET FIssueType = '4',FBackFlushType = '3',FSrcTransOrgId = @ZZID
            WHERE FENTRYID = @FENTRYID
            ");
            DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FENTRYID", KDDbType.String, FENTRYID), new SqlParam("@ZZID", KDDbType.String, ZZID));
        }
        /// <summary>
        /// 更新生产用料调出即为领出仓库
        /// </summary>
        public static void UpdateFSRCTRANSSTOCKID(Context ctx, string FENTRYID)
        {
            // Copies the entry's current FSTOCKID, so order matters: after UpdateFSTOCKID both
            // columns hold the fixed stock id, but run before it, this copies the old stock and
            // only FSTOCKID changes afterwards.
            string SqlStr = string.Format(@"/*dialect*/
            update T_PRD_PPBOMENTRY_C
            SET FSRCTRANSSTOCKID = FSTOCKID
            WHERE FENTRYID = @FENTRYID
            ");
            DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FENTRYID", KDDbType.String, FENTRYID));
        }
        /// <summary>
        /// 更新FSTOCKID仓库ID
        /// </summary>
        public static void UpdateFSTOCKID(Context ctx, string FENTRYID)
        {
            // Each call writes the same fixed stock id whatever the entry holds; only the entry id
            // varies.
            string SqlStr = string.Format(@"/*dialect*/
            update T_PRD_PPBOMENTRY_C
            SET FSTOCKID = '1442951'
            WHERE FENTRYID = @FENTRYID
            ");
            DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FENTRYID", KDDbType.String, FENTRYID));
        }

        /// <summary>
        /// 更新FIsKeyComponent是否关键件
        /// </summary>
        public static void UpdatePRD_PPBOMFIDFIsKeyComponent(Context ctx, string FID)
        {
            // Bill-wide form of the flag: a bill with eight entries gets it on all eight in one
            // statement.
            string SqlStr = string.Format(@"/*dialect*/
            update T_PRD_PPBOMENTRY_C
            SET FIsKeyComponent = '1'
            WHERE FID = @FID
            ");
            DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));
        }

        /// <summary>
        /// 采购申请单(BOM清单)
        /// </summary>
        public static DynamicObjectCollection GetSUB_REQORDERFIDAndFENTRYIDS(Context ctx, string FID)
        {
            // One row per entry of the bill in T_SUB_REQORDERENTRY, with the bill id repeated on
            // each; an unknown id gives no rows.
            string SqlStr = string.Format(@"/*dialect*/
            SELECT A.FID AS FID,
            B.FENTRYID AS FENTRYID
            FROM T_SUB_REQORDER A 
            INNER JOIN T_SUB_REQORDERENTRY B ON A.FID = B.FID
            WHERE A.FID = @FID
            ");
            DynamicObjectCollection resultData = DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));
            return resultData;
        }

        /// <summary>
        /// 根据委外用料清单单据获取对应的组织
        /// </summary>
        public static DynamicObjectCollection GetSUB_PPBOMFSubOrgId(Context ctx, string FID)
        {
            // Resolves FSubOrgId to a name; as in the workshop queries, no locale filter is
            // applied and a missing name row drops the bill.
            string SqlStr = string.Format(@"/*dialect*/
            SELECT 
            A.FID AS FID,
            B.FNAME AS FNAME
            FROM T_SUB_PPBOM A 
            INNER JOIN T_ORG_ORGANIZATIONS_L B ON A.FSubOrgId = B.FORGID
            WHERE A.FID = @FID
            ");
            DynamicObjectCollection resultData = DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));
            return resultData;
        }

        /// <summary>
        /// 根据委外订单及其分录获取委外用料清单对应的组织
        /// </summary>
        public static DynamicObjectCollection GetSUB_PPBOMFSubOrgId(Context ctx, string FID, string FENTRYID)
        {
            // @FID and @FENTRYID are compared with FSUBREQID and FSUBREQENTRYID, not with the
            // bill's own FID.
            string SqlStr = string.Format(@"/*dialect*/
            SELECT 
            A.FID AS FID,
            B.FNAME AS FNAME
            FROM T_SUB_PPBOM A 
            INNER JOIN T_ORG_ORGANIZATIONS_L B ON A.FSubOrgId = B.FORGID
            WHERE A.FSUBREQID = @FID AND A.FSUBREQENTRYID = @FENTRYID
            ");
            DynamicObjectCollection resultData = DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID), new SqlParam("@FENTRYID", KDDbType.String, FENTRYID));
            return resultData;
        }

        /// <summary>
        /// 更新委外用料清单车间或仓库物料是否关键件
        /// </summary>
        public static void UpdateSUB_PPBOMFIsKeyComponent(Context ctx, string FID)
        {
            string SqlStr = string.Format(@"/*dialect*/
            update T_SUB_PPBOMENTRY_C
            SET FIsKeyComponent = '1'
            WHERE FID = @FID
            ");
            DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));
        }
        /// <summary>
        /// 获取收款单上游单据编号及本次合同金额
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="FID"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetRECEIVEBILLFSRCBILLNOAndFREALRECAMOUNTFOR(Context ctx, string FID)
        {
            // Walks from the receipt through its source entries and link rows to each receivable,
            // then through every entry of that receivable and its link rows with a nonzero
            // FALLAMOUNTFOR_D to the outbound entry carrying FSoorDerno. Only AR_receivable source
            // rows count, and bills whose FSALEORGID equals the fixed org id are left out. One
            // order number can come back on several rows, one per link, so summing per order means
            // grouping the rows first.
            string SqlStr = string.Format(@"/*dialect*/
            SELECT 
            G.FSoorDerno AS FSoorDerno --销售订单单据编号
            ,F.FALLAMOUNTFOR_D AS FALLAMOUNTFOR_D --核销的价格
            FROM T_AR_RECEIVEBILL A
            INNER JOIN T_AR_RECEIVEBILLSRCENTRY B ON A.FID = B.FID
            INNER JOIN T_AR_RECEIVEBILLSRCENTRY_LK C ON B.FENTRYID = C.FENTRYID -- 关联收款单的LK表
            INNER JOIN T_AR_RECEIVABLE D ON C.FSBILLID = D.FID
            INNER JOIN T_AR_RECEIVABLEENTRY E ON E.FID = D.FID
            INNER JOIN T_AR_RECEIVABLEENTRY_LK F ON E.FENTRYID = F.FENTRYID AND F.FALLAMOUNTFOR_D <> 0
            INNER JOIN T_SAL_OUTSTOCKENTRY_R G ON  G.FID = F.FSBILLID AND F.FSID = G.FENTRYID
            WHERE A.FID = @FID AND B.FSRCBILLTYPEID = 'AR_receivable' AND A.FSALEORGID <> '100302'
            ");
            DynamicObjectCollection resultData = DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));
            return resultData;
        }

        /// <summary>
        /// 更新销售订单合同金额
        /// </summary>
        public static void UpdateOrderF_AMOUNTNew(Context ctx, string Fbillno , string FREALRECAMOUNTFOR)
        {
            // Adds to F_AMOUNT on every order row with that bill number, and
            // UpdateOrderF_AMOUNTOld subtracts: from 1000, New with '200' gives 1200 and Old with
            // '200' returns it to 1000. A NULL F_AMOUNT stays NULL after the addition.
            string SqlStr = string.Format(@"/*dialect*/
            update T_SAL_ORDER
            SET F_AMOUNT = F_AMOUNT+@FREALRECAMOUNTFOR
            WHERE FBILLNO = @Fbillno
            ");
            DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@Fbillno", KDDbType.String, Fbillno), new SqlParam("@FREALRECAMOUNTFOR", KDDbType.String, FREALRECAMOUNTFOR));
        }

        /// <summary>
        /// 更新销售订单合同金额
        /// </summary>
        public static void UpdateOrderF_AMOUNTOld(Context ctx, string Fbillno, string FREALRECAMOUNTFOR)
        {
            // A reversal cancels only when given the same amount text as the earlier addition;
            // this statement does not check that F_AMOUNT stays at or above zero.
            string SqlStr = string.Format(@"/*dialect*/
            update T_SAL_ORDER
            SET F_AMOUNT = F_AMOUNT-@FREALRECAMOUNTFOR
            WHERE FBILLNO = @Fbillno
            ");
            DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@Fbillno", KDDbType.String, Fbillno), new SqlParam("@FREALRECAMOUNTFOR", KDDbType.String, FREALRECAMOUNTFOR));
        }

        /// <summary>
        /// 获取收款单上游单据编号及本次实收金额
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="FID"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetRECEIVEBILLFSRCBILLNOS(Context ctx, string FID)
        {
            string SqlStr = string.Format(@"
            SELECT 
            B.FSRCBILLNO AS FSRCBILLNO, --源单单据编号
            B.FREALRECAMOUNTFOR AS FREALRECAMOUNTFOR_S --源单本次实收金额(本位币)
            FROM T_AR_RECEIVEBILL A
            INNER JOIN T_AR_RECEIVEBILLSRCENTRY B ON A.FID = B.FID
            WHERE A.FID = @FID AND A.FSETTLEORGID != '100302' AND B.FREALRECAMOUNTFOR > 0 
            AND B.FSRCBILLTYPEID = 'SAL_SaleOrder'
            ");
            DynamicObjectCollection resultData = DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));
            return resultData;
        }
        /// <summary>
        /// 获取退款单上游单据编号及本次实收金额
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="FID"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetREFUNDBILLFSRCBILLNOS(Context ctx, string FID)
        {
            string SqlStr = string.Format(@"
            SELECT 
            G.FOrderNo AS FOrderNo --销售订单编号
            ,F.FALLAMOUNTFOR_D AS FALLAMOUNTFOR_D --核销金额
            FROM T_AR_REFUNDBILL A
            INNER JOIN T_AR_REFUNDBILLSRCENTRY B ON A.FID = B.FID
            INNER JOIN T_AR_REFUNDBILLSRCENTRY_LK C ON B.FENTRYID = C.FENTRYID -- 关联收款单的LK表
            INNER JOIN T_AR_RECEIVABLE D ON C.FSBILLID = D.FID
            INNER JOIN T_AR_RECEIVABLEENTRY E ON D.FID = E.FID
            INNER JOIN T_AR_RECEIVABLEENTRY_LK F On E.FENTRYID = F.FENTRYID AND F.FALLAMOUNTFOR_D <> 0 
            INNER JOIN T_SAL_RETURNSTOCKENTRY G ON G.FID = F.FSBILLID AND F.FSID = G.FENTRYID 
            WHERE A.FID = @FID AND B.FSOURCETYPE = 'AR_receivable' AND A.FSALEORGID <> '100302'
            ");
            DynamicObjectCollection resultData = DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));
            return resultData;
        }

        /// <summary>
        /// 获取底稿临时单模型数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="FID"></param>
        /// <returns></returns>
        public static DataSet GetTempModelData(Context ctx, string FID , string FType)
        {
            // The only helper that splices values into the text: each single quote is doubled and
            // null becomes an empty string, so FID a'b with FType 1 yields exec
            // GetTempModelData_XSBJD_TALVOTRA 'a''b','1'. ExecuteDataSet keeps every result set
            // the procedure returns, one DataTable each.
            string SqlStr = string.Format(@"/*dialect*/   
            exec GetTempModelData_XSBJD_TALVOTRA '{0}','{1}' ", (FID ?? string.Empty).Replace("'", "''"), (FType ?? string.Empty).Replace("'", "''"));
            return DBServiceHelper.ExecuteDataSet(ctx, SqlStr);
        }

        public static DynamicObjectCollection GetTempModelPath(Context ctx, string FID)
        {
            // Returns every FTempPath stored for the key, so duplicates all come back and no row
            // means nothing is stored for it.
            string SqlStr = string.Format(@"/*dialect*/   
            SELECT FTempPath FROM T_TempModelPath WHERE FKeyId  = @FID  ");
            DynamicObjectCollection resultData = DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));
            return resultData;
        }
        /// <summary>
        /// 更新销售订单拼盘数量信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="FID"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetSal_ORderFEntryIdAndFid(Context ctx, string FID)
        {
            // The columns callers can read are whatever GETSAL_ORDERFidAndFENTRYID_TALVOTRA
            // selects for the bill id.
            string SqlStr = string.Format(@"/*dialect*/
            EXEC GETSAL_ORDERFidAndFENTRYID_TALVOTRA @FID
            ");
            DynamicObjectCollection resultData = DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));
            return resultData;
        }
        /// <summary>
        /// 销售订单拼盘数量信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="FENTRYID"></param>
        public static void UpdateSal_OrderF_notoutQty(Context ctx, string FENTRYID)
        {
            // AuditSal_Order calls this once per FENTRYID returned by
            // GETRETURNSTOCKSal_ORDERFidAndFentryid, so each call handles a single entry id.
            string SqlStr = string.Format(@"/*dialect*/
            EXEC UpdateSAL_ORDERF_notoutQty @FENTRYID
            ");
            DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FENTRYID", KDDbType.String, FENTRYID));
        }

        /// <summary>
        /// GETRETURNSTOCKSal_ORDERFidAndFentryid
        /// </summary>
        public static DynamicObjectCollection GETRETURNSTOCKSal_ORDERFidAndFentryid(Context ctx, string FID)
        {
            // AuditSal_Order reads FENTRYID from each row returned here, so the procedure's result
            // must keep a column with exactly that name.
            string SqlStr = string.Format(@"/*dialect*/
            EXEC GETRETURNSTOCKSal_ORDERFidAndFentryid_TALVOTRA @FID
            ");
            DynamicObjectCollection resultData = DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));
            return resultData;
        }

        /// <summary>
        /// 修改物料清单生效日期
        /// </summary>
        public static void UpdatePRD_PPBOMLIkeM(Context ctx, string FID)
        {
            // Only the bill id goes in, and whatever the procedure changes is not reported back.
            string SqlStr = string.Format(@"/*dialect*/
            EXEC UpdatePRD_PPBOMLIkeM_TALVOTRA @FID
            ");
            DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));
        }


        public static void UpdateSal_OrderF_VRYF_Combo_lsn(Context ctx, string FID)
        {
            // Runs the procedure for the bill id and drops any rows it selects.
            string SqlStr = string.Format(@"/*dialect*/
            EXEC TALVOTRA_UpdateSal_OrderF_VRYF_Combo_lsn @FID
            ");
            DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));
        }

        /// <summary>
        /// 退货单红字发票获取对应的蓝票FID
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="FID"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetBlueFpFID(Context ctx, string FID)
        {
            // The procedure's direct output is discarded; what the method returns comes only from
            // the SELECT on GZ_AuditTHHZFP that follows.
            string SqlStr = string.Format(@"/*dialect*/
            EXEC GetLPFid_TALVOTRA @FID
            ");
            DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));


            // Reads only this red invoice's rows, so rows of other bills are not returned.
            string Str = string.Format(@"/*dialect*/
            SELECT * FROM GZ_AuditTHHZFP WHERE 红字发票FID = @FID
            ");
            DynamicObjectCollection resultDataTe = DBServiceHelper.ExecuteDynamicObject(ctx, Str, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));

            return resultDataTe;
        }
        /// <summary>
        /// 获取红字发票的数量和价格
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="FID"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetHZFPSal_ORDERFidAndFentryid(Context ctx, string FID)
        {

            string SqlStr = string.Format(@"/*dialect*/
            EXEC GetIV_SALESICSal_OrderFID_TALVOTRA @FID
            ");
            // The procedure runs first so that TALVOTRA_AuditSal_OrderFP holds this invoice's rows
            // before the update and the select.
            DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));

            // Overwrites the invoiced quantity and amount with the red invoice values, matching on
            // blue invoice id and entry id. The join reads GZ_AuditTHHZFP, so GetBlueFpFID has to
            // have filled it first.
            string Str = string.Format(@"/*dialect*/
            UPDATE A
            SET A.[开票数量] = B.[红字发票数量],A.[开票金额] = B.[红字发票金额]
            FROM TALVOTRA_AuditSal_OrderFP A 
            INNER JOIN GZ_AuditTHHZFP B ON A.开票FID = B.蓝字发票FID AND A.开票FENTRYID = B.蓝字发票FENTRYID   
            ");
            // The update has no filter on @FID, so every TALVOTRA_AuditSal_OrderFP row matching
            // any GZ_AuditTHHZFP row is overwritten. Values are replaced, not added: an entry with
            // 开票数量 10 whose red row holds 4 ends with 4, and a second run leaves the same values.
            DBServiceHelper.ExecuteDynamicObject(ctx, Str);

            // Keeps the join, so this invoice's entries with no red counterpart are left out;
            // GetLZFPSal_ORDERFidAndFentryid reads the same table without the join and returns
            // them all.
            string Stri = string.Format(@"/*dialect*/
            SELECT A.* FROM TALVOTRA_AuditSal_OrderFP A
            INNER JOIN GZ_AuditTHHZFP B ON A.开票FID = B.蓝字发票FID AND A.开票FENTRYID = B.蓝字发票FENTRYID
            WHERE A.开票FID = @FID
            ");
            // Only this blue invoice's entries that the red invoice reverses, after the update.
            DynamicObjectCollection resultDataI = DBServiceHelper.ExecuteDynamicObject(ctx, Stri, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));
            return resultDataI;
        }

        /// <summary>
        /// 销售金额及开票数量扣减操作
        /// </summary>
        public static void UpSal_OrderKPJEAndKPSL(Context ctx, string FID ,string FENTRYID ,string F_INVOICEQTY , string F_F_INVOICEAMOUNT)
        {
            // EXEC passes these by position, so the procedure's first four parameters must be in
            // the order FID, FENTRYID, F_INVOICEQTY, F_F_INVOICEAMOUNT; quantity and amount go
            // over as text.
            string SqlStr = string.Format(@"/*dialect*/
            EXEC TrueUpdateSal_OrderF_INVOICEQTYAndF_F_INVOICEAMOUNTAndF_invoiceAmount_TH @FID,@FENTRYID,@F_INVOICEQTY,@F_F_INVOICEAMOUNT
            ");
            DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text,
                new SqlParam("@FID", KDDbType.String, FID),
                new SqlParam("@FENTRYID", KDDbType.String, FENTRYID),
                new SqlParam("@F_INVOICEQTY", KDDbType.String, F_INVOICEQTY),
                new SqlParam("@F_F_INVOICEAMOUNT", KDDbType.String, F_F_INVOICEAMOUNT));
        }

        /// <summary>
        /// 销售金额及开票数量加回操作
        /// </summary>
        public static void FalseUpSal_OrderKPJEAndKPSL(Context ctx, string FID, string FENTRYID, string F_INVOICEQTY, string F_F_INVOICEAMOUNT)
        {
            // Same four arguments in the same positional order as UpSal_OrderKPJEAndKPSL, sent to
            // the False procedure instead of the True one.
            string SqlStr = string.Format(@"/*dialect*/
            EXEC FalseUpdateSal_OrderF_INVOICEQTYAndF_F_INVOICEAMOUNTAndF_invoiceAmount_TH @FID,@FENTRYID,@F_INVOICEQTY,@F_F_INVOICEAMOUNT
            ");
            DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text,
                new SqlParam("@FID", KDDbType.String, FID),
                new SqlParam("@FENTRYID", KDDbType.String, FENTRYID),
                new SqlParam("@F_INVOICEQTY", KDDbType.String, F_INVOICEQTY),
                new SqlParam("@F_F_INVOICEAMOUNT", KDDbType.String, F_F_INVOICEAMOUNT));
        }

        /// <summary>
        /// 按钮一对价税合计大于累积发票预警
        /// </summary>
        /// <returns></returns>
        public static DynamicObjectCollection GetSal_Order(Context ctx, string FID)
        {

            // Returns the order's row only when the absolute 累计开票金额 exceeds the absolute 价税合计: at
            // 1000 and -1200, 1200 > 1000 gives one row; at 1000 and 1000 the result is empty.
            // Rows are read with the quoted Chinese aliases.
            string SqlStr = string.Format(@"
            SELECT 
            A.FBILLNO AS '单据编号',
            B.FBillAllAmount AS '价税合计',
            A.F_INVOICEAMOUNT AS '累计开票金额'
            FROM T_SAL_ORDER A
            INNER JOIN T_SAL_ORDERFIN B ON A.FID = B.FID
            WHERE A.FID = @FID 
            AND ABS(A.F_invoiceAmount) > ABS(B.FBillAllAmount)
            ");
            DynamicObjectCollection resultData = DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));
            return resultData;

        }
        /// <summary>
        /// Nothing is rewritten and no join to GZ_AuditTHHZFP limits the rows, so every stored
        /// entry for this invoice comes back with its own quantity and amount.
        /// </summary>
        public static DynamicObjectCollection GetLZFPSal_ORDERFidAndFentryid(Context ctx, string FID)
        {
            //获取蓝字发票的ID，及开票数量和开票金额
            string SqlStr = string.Format(@"/*dialect*/
            EXEC GetIV_SALESICSal_OrderFID_TALVOTRA @FID
            ");
            // The procedure fills TALVOTRA_AuditSal_OrderFP and its direct result is discarded.
            // The SELECT below reads this invoice's rows.
            DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));

            //查询的是发票代表增票的时候获取单价，种票的时候获取开票金额
            string Stri = string.Format(@"/*dialect*/
            SELECT * FROM TALVOTRA_AuditSal_OrderFP WHERE 开票FID = @FID
            ");
            DynamicObjectCollection resultDataI = DBServiceHelper.ExecuteDynamicObject(ctx, Stri, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));
            return resultDataI;
        }

        public static DynamicObjectCollection UpdateFHTZDJYZQ(Context ctx, string FID)
        {
            // Calls SaveCGRK_TALVOTRA and returns whatever rows it selects.
            string SqlStr = string.Format(@"/*dialect*/
            EXEC SaveCGRK_TALVOTRA @FID
            ");
            DynamicObjectCollection resultData = DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));

            return resultData;
        }

        public static DynamicObjectCollection SaveOrder_TALVOTRA(Context ctx, string FID)
        {
            // Unlike the void EXEC helpers, the rows the procedure selects are handed back to the
            // caller.
            string SqlStr = string.Format(@"/*dialect*/
            EXEC SaveOrder_TALVOTRA @FID
            ");
            DynamicObjectCollection resultData = DBServiceHelper.ExecuteDynamicObject(ctx, SqlStr, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, FID));


            return resultData;
        }

    }
}
