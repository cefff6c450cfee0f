/*
 * Seeds customer, salesman, project, material, bill-type and quotation rows, then drives the
 * SAL_QUOTATION form through the host the way a user would and clicks its export button. Each test
 * reads the result from the host output: either an error line or a "下载文件:" line whose path is
 * parsed by Download. The first test opens that Word file and checks the filled placeholders and
 * the item table. The others check which required fields block the export, and which template a CS
 * bill type picks from its two check boxes.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using HostStandIn;
using Kingdee.BOS.Orm.DataEntity;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Tests
{
    /// <summary>
    /// The quotation header row is left to Export, so each test can choose the bill type it needs.
    /// </summary>
    public class QuotationTests : DbTest
    {
        /// <summary>Quotation 500 (BJ001) of that bill type with two lines.</summary>
        public QuotationTests()
        {
            // Bill type t1 is numbered C and t2 is numbered CS; only the t2 test depends on the
            // check boxes.
            Row("T_BAS_BILLTYPE", "FBILLTYPEID", "t1", "FNUMBER", "C");
            Row("T_BAS_BILLTYPE", "FBILLTYPEID", "t2", "FNUMBER", "CS");
            Row("T_BD_CUSTOMER_L", "FCUSTID", 1, "FNAME", "客户甲");
            Row("T_BD_SALESMAN_L", "FID", 2, "FNAME", "张三");
            Row("T_BD_PROJECT_L", "FID", 3, "FNAME", "工程A");
            Row("T_BD_MATERIAL_L", "FMATERIALID", 4, "FNAME", "电表");
            Row("T_BD_MATERIAL_L", "FMATERIALID", 5, "FNAME", "互感器");
            // 1300 is the sum of the two entry amounts, 800 + 500, and appears in the document as
            // 价税合计：1300.00.
            Row("T_SAL_QUOTATIONFIN", "FID", 500, "FBILLALLAMOUNT", 1300);
            // Amount 800 = 2 × 400; the table renders it with two decimals as
            // 电表|2.00|400.00|800.00.
            Row("T_SAL_QUOTATIONENTRY", "FENTRYID", 501, "FID", 500, "FMATERIALID", 4, "FQTY", 2, "FTAXPRICE", 400, "FALLAMOUNT", 800);
            Row("T_SAL_QUOTATIONENTRY", "FENTRYID", 502, "FID", 500, "FMATERIALID", 5, "FQTY", 5, "FTAXPRICE", 100, "FALLAMOUNT", 500);
        }

        /// <summary>
        /// Builds a base-data value carrying only Id and NAME, which is all the form fields are
        /// given here.
        /// </summary>
        private static DynamicObject BaseData(object id, string name)
        {
            var value = new DynamicObject();
            value["Id"] = id;
            value["NAME"] = name;
            return value;
        }

        /// <summary>Fills the quotation form as a user would and clicks the download button.</summary>
        private void Export(string billType, int org = 1, bool customer = true, bool salesman = true, bool project = true, bool? excludesWork = null, bool? includesWork = null)
        {
            // Writes the header row for this bill type; its date, contract number, project,
            // customer and salesman make up the expected file name
            // 2026-12-01-HT01-工程A-客户甲-张三.docx.
            Row("T_SAL_QUOTATION", "FID", 500, "FBILLNO", "BJ001", "FBILLTYPEID", billType, "FDATE", "2026-12-01", "FCUSTID", 1, "FSALERID", 2, "F_PROJECTNAME", 3, "F_CONTRACTNUMBER", "HT01");
            FormView quotation = Host.OpenForm("SAL_QUOTATION");
            quotation.Set("FSaleOrgId", BaseData(org, "组织"));
            // Passing false sets the field to null, so the required-field check can be exercised.
            quotation.Set("FCustId", customer ? BaseData(1, "客户甲") : null);
            quotation.Set("FSalerId", salesman ? BaseData(2, "张三") : null);
            quotation.Set("F_projectname", project ? BaseData(3, "工程A") : null);
            // Both check boxes are passed through as given, including null.
            quotation.Set("F_BHSGHTSF", excludesWork);
            quotation.Set("F_HSG", includesWork);
            quotation.Set("FDATE", "2026-12-01");
            quotation.Set("F_contractnumber", "HT01");
            quotation.Set("FBILLNO", "BJ001");
            quotation.Set("Billno", "BJ001");
            // Id 500 ties the form to the seeded header and its entries 501 and 502.
            quotation.Set("Id", 500);
            quotation.Click("VRYF_tbButton");
        }

        private string Download
        {
            // Takes the first "下载文件:" line up to the line end and trims it; it yields an empty
            // string when no such line was printed.
            get { return Regex.Match(Output, "下载文件: (.*)").Groups[1].Value.Trim(); }
        }

        [Fact]
        public void ExportFillsTheTemplateAndOffersItForDownload()
        {
            // The archive folder uses today's date, not the bill date, and is deleted first so the
            // assertion proves this run wrote it.
            string archive = Path.Combine("D:", "导出Word", Host.Context.DataCenterName, "销售报价单", "BJ001",
                DateTime.Now.Year + "年", DateTime.Now.Month + "月", DateTime.Now.Day + "日", "2026-12-01-HT01-工程A-客户甲-张三.docx");
            File.Delete(archive);

            Export("t1");

            Assert.True(File.Exists(archive));
            Assert.Equal("TempFile/2026-12-01-HT01-工程A-客户甲-张三.docx", Download);
            using (WordprocessingDocument document = WordprocessingDocument.Open(Download, false))
            {
                W.Body body = document.MainDocumentPart.Document.Body;
                Assert.Contains("单据编号：BJ001", body.InnerText);
                Assert.Contains("客户：客户甲", body.InnerText);
                Assert.Contains("工程项目：工程A", body.InnerText);
                Assert.Contains("价税合计：1300.00", body.InnerText);
                // A leftover brace would mean a placeholder was not replaced.
                Assert.DoesNotContain("{", body.InnerText);
                // Flattens each table row into its cell paragraphs joined by "|"; the first row is
                // the header.
                string[] rows = body.Descendants<W.TableRow>().Select(r => string.Join("|", r.Descendants<W.Paragraph>().Select(p => p.InnerText))).ToArray();
                Assert.Equal(new[] { "物料名称|数量|单价|金额", "电表|2.00|400.00|800.00", "互感器|5.00|100.00|500.00" }, rows);
            }
        }

        [Theory]
        [InlineData(1, false, true, true, "客户不允许为空！")]
        [InlineData(1, true, false, true, "销售员不允许为空！")]
        [InlineData(1, true, true, false, "工程项目不允许为空")]
        [InlineData(438223, true, true, false, null)]
        public void ExportNeedsCustomerSalesmanAndProject(int org, bool customer, bool salesman, bool project, string message)
        {
            Export("t1", org, customer, salesman, project);

            // A null message means the export must succeed and produce the file.
            if (message == null)
            {
                Assert.DoesNotContain("错误", Output);
                Assert.True(File.Exists(Download));
            }
            else
            {
                Assert.Contains("错误: " + message, Output);
                Assert.DoesNotContain("下载文件", Output);
            }
        }

        [Theory]
        [InlineData(true, null, "XNSGCS")]
        [InlineData(true, true, "XNSGCS")]
        [InlineData(null, true, "XNTSCS")]
        [InlineData(null, null, null)]
        public void TypeCsPicksItsTemplateByTheCheckBoxes(bool? excludesWork, bool? includesWork, string templateCode)
        {
            DynamicObjectCollection paths = Bridge.Query("SELECT FKeyId, FTempPath FROM T_TempModelPath");
            try
            {
                // Leaves only the template row for templateCode, so a successful export proves
                // that this template was chosen.
                Bridge.Query("DELETE FROM T_TempModelPath WHERE FKeyId <> @code", new Kingdee.BOS.SqlParam("@code", Kingdee.BOS.KDDbType.String, templateCode));

                // True excludesWork picks XNSGCS even when includesWork is also true; includesWork
                // alone picks XNTSCS; neither box gives the error.
                Export("t2", excludesWork: excludesWork, includesWork: includesWork);

                if (templateCode == null)
                {
                    Assert.Contains("错误: 找不到对应的word模板,CS模版需勾选是否不含施工或是否含施工复选框。", Output);
                }
                else
                {
                    Assert.True(File.Exists(Download));
                }
            }
            finally
            {
                // Restores every saved template row, even after a failed assertion, so later tests
                // see the original table.
                Bridge.Query("DELETE FROM T_TempModelPath");
                paths.ForEach(p => Row("T_TempModelPath", "FKeyId", p["FKeyId"], "FTempPath", p["FTempPath"]));
            }
        }
    }
}
