/*
 * On the quotation form's VRYF_tbButton click, this checks the customer and salesperson, and also
 * the project for any sales organization other than 438223. It then builds a dated archive path
 * from bill fields. A stored procedure supplies the quotation type, which, together with two
 * checkboxes, picks a Word template code. The template is filled twice, once into the archive path
 * and once into the server temp folder. The temp copy's server path is handed to BOS_FileDownload
 * so the user can fetch it.
 */
using GZ_RennoLix_ORDER.Common;
using GZ_RennoLix_ORDER.SqlManage;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ElementService;
using Kingdee.BOS.DataEntity.Entity;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using Xceed.Document.NET;
using Xceed.Words.NET;

namespace GZ_RennoLix_ORDER.SAL_QUOTATION
{
    [Description("【表单插件】销售报价单-下载Word"), HotUpdate]
    public class DownLoadFile : AbstractDynamicFormPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            if (e.BarItemKey.Equals("VRYF_tbButton"))
            {
                DynamicObject UseOrgName = View.Model.GetValue("FSaleOrgId") as DynamicObject; //得到使用组织对象
                // If FSaleOrgId is empty, UseOrgName is null and this indexer throws before any
                // validation message is shown.
                int UseOrgNameId = Convert.ToInt32(UseOrgName["Id"]);
                DateTime txDate = Convert.ToDateTime(View.Model.GetValue("FDATE"));
                String HTJSNum = Convert.ToString(View.Model.GetValue("F_contractnumber"));
                DynamicObject HZKH = View.Model.GetValue("FCustId") as DynamicObject;
                DynamicObject SaleMan = View.Model.GetValue("FSalerId") as DynamicObject; //业务员
                DynamicObject GCXMMC = View.Model.GetValue("F_projectname") as DynamicObject;

                // Checkbox values are read as text. Below they are compared with "True", which is
                // how a boolean true converts to a string.
                string BHSGHTSF = View.Model.GetValue("F_BHSGHTSF")?.ToString();
                string HSGHTSF = View.Model.GetValue("F_HSG")?.ToString();

                if (HZKH == null)
                {
                    View.ShowErrMessage("客户不允许为空！");
                }
                else if (SaleMan == null)
                {
                    View.ShowErrMessage("销售员不允许为空！");
                }
                else if (GCXMMC == null && UseOrgNameId != 438223)
                {
                    View.ShowErrMessage("工程项目不允许为空");
                }
                else
                {
                    string GCXMMCNAME = "";
                    string KHNAME = "";
                    // For organization 438223 the project may be missing. Both GCXMMCNAME and
                    // KHNAME then stay empty, and the file name gets empty segments.
                    if (UseOrgNameId != 438223)
                    {
                        // A null NAME makes GCXMMCNAME null, and the Replace below throws. The
                        // swaps remove / : * and ", which Windows file names cannot contain, and
                        // also +.
                        GCXMMCNAME = GCXMMC["NAME"]?.ToString();
                        GCXMMCNAME = GCXMMCNAME.Replace("/", "／");
                        GCXMMCNAME = GCXMMCNAME.Replace("+", "➕");
                        GCXMMCNAME = GCXMMCNAME.Replace("*", " ");
                        GCXMMCNAME = GCXMMCNAME.Replace(":", "：");
                        GCXMMCNAME = GCXMMCNAME.Replace("\"", "“");


                        // The customer name gets the same character swaps as the project name so
                        // that it can sit in the file name.
                        KHNAME = HZKH["NAME"]?.ToString();
                        KHNAME = KHNAME.Replace("/", "／");
                        KHNAME = KHNAME.Replace("+", "➕");
                        KHNAME = KHNAME.Replace("*", " ");
                        KHNAME = KHNAME.Replace(":", "：");
                        KHNAME = KHNAME.Replace("\"", "“");
                    }

                    // Folders use today's date without zero padding, for example \{year}年\5月\3日\.
                    // The file name uses the bill's FDATE as yyyy-MM-dd, followed by the contract
                    // number, project, customer and salesman, joined by hyphens.
                    string archivePath = string.Format("D:\\导出Word\\{0}\\{1}\\{2}\\{3}年\\{4}月\\{5}日\\{6}.docx",
                    base.Context.DataCenterName,
                    "销售报价单",
                    View.Model.DataObject["Billno"],
                    DateTime.Now.Year,
                    DateTime.Now.Month,
                    DateTime.Now.Day,
                    string.Format("{0}-{1}-{2}-{3}-{4}",
                    txDate.ToString("yyyy-MM-dd"),
                    HTJSNum,
                    string.IsNullOrWhiteSpace(GCXMMCNAME) ? "" : GCXMMCNAME,
                    KHNAME,
                    (SaleMan == null ? "" : SaleMan["NAME"])
                    ));

                    // FBILLNO must be set; a null value makes ToString throw.
                    string fnumber = View.Model.GetValue("FBILLNO").ToString();
                    string getqutationsql = @"/*dialect*/
                EXEC GetSAL_QUOTATIONHT_GZTH @FBillNo
                ";
                    // The stored procedure is called with the bill number. Indexing [0] assumes it
                    // returns at least one row, and its FNUMBER is the quotation type.
                    DynamicObjectCollection getqutation = DBUtils.ExecuteDynamicObject(this.Context, getqutationsql, null, null, CommandType.Text, new SqlParam("@FBillNo", KDDbType.String, fnumber));
                    string fqutationtypeid = Convert.ToString(getqutation[0]["FNUMBER"]);
                    //根据报价单单据类型，是否含施工，不含施工的条件获取word模板编号
                    string templateCode = "";
                    // Type C maps to XNC. Type CS maps to XNSGCS when F_BHSGHTSF is checked, or to
                    // XNTSCS when only F_HSG is checked. If both are checked, F_BHSGHTSF wins. Any
                    // other case leaves the code empty.
                    if (fqutationtypeid == "C")
                    {
                        templateCode = "XNC";
                    }
                    if (fqutationtypeid == "CS")
                    {
                        if (BHSGHTSF == "True")
                        {
                            templateCode = "XNSGCS";
                        }
                        else if (HSGHTSF == "True")
                        {
                            templateCode = "XNTSCS";
                        }
                    }
                    // An empty or unknown code reaches this lookup. When no template row comes
                    // back, the error below is shown and nothing is written.
                    DynamicObjectCollection TempModelDataObjs = SqlManage.SqlManage.GetTempModelPath(Context, templateCode);
                    if (TempModelDataObjs.Count == 0)
                    {
                        View.ShowErrMessage("找不到对应的word模板,CS模版需勾选是否不含施工或是否含施工复选框。");
                    }
                    else
                    {
                        // Data for the fill is loaded by the bill Id and the chosen template code.
                        DataSet TempModelDataObj = SqlManage.SqlManage.GetTempModelData(Context, Convert.ToString(View.Model.DataObject["Id"]), templateCode);
                        // 拼回带目录的路径
                        string physicalPath = Kingdee.BOS.Util.PathUtils.GetPhysicalPath(KeyConst.TEMPFILEPATH, Path.GetFileName(archivePath));
                        string serverPath = Kingdee.BOS.Util.PathUtils.GetServerPath(KeyConst.TEMPFILEPATH, Path.GetFileName(archivePath));
                        // The same template and data are rendered twice. The archive copy stays
                        // under D:, and the temp copy is the one offered for download.
                        CommonHelper.DownloadWord(Convert.ToString(TempModelDataObjs[0]["FTempPath"]), TempModelDataObj, archivePath, templateCode);
                        CommonHelper.DownloadWord(Convert.ToString(TempModelDataObjs[0]["FTempPath"]), TempModelDataObj, physicalPath, templateCode);

                        // archivePath is built by string.Format, so this is always true here.
                        if (!string.IsNullOrEmpty(archivePath))
                        {
                            DynamicFormShowParameter bi = new DynamicFormShowParameter();
                            bi.FormId = "BOS_FileDownload";
                            bi.OpenStyle.ShowType = ShowType.NonModal;
                            // serverPath points at the temp copy written above, not at the archive
                            // file.
                            bi.CustomComplexParams.Add("url", serverPath);
                            View.ShowForm(bi);
                        }
                    }
                }
            }
        }
    }
}
