using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Xceed.Document.NET;
using Xceed.Words.NET;

namespace GZ_RennoLix_ORDER.Common
{
    /// <summary>
    /// Fills Word templates with data read from the database.
    /// </summary>
    public static class CommonHelper
    {
        /// <summary>
        /// 按模板生成Word: each {Column} of the first table takes that column's value in its first
        /// row; the Word table whose row holds the second table's {Column} placeholders gets one
        /// filled copy of that row per data row, and the placeholder row is dropped.
        /// </summary>
        public static void DownloadWord(string templatePath, DataSet data, string filePath, string templateCode)
        {
            using (DocX document = DocX.Load(templatePath))
            {
                if (data.Tables.Count > 1)
                {
                    DataTable lines = data.Tables[1];
                    string[] placeholders = lines.Columns.Cast<DataColumn>().Select(c => "{" + c.ColumnName + "}").ToArray();
                    foreach (Table table in document.Tables)
                    {
                        List<Row> rows = table.Rows;
                        int index = rows.FindIndex(r => r.Paragraphs.Any(p => placeholders.Any(p.Text.Contains)));
                        if (index < 0)
                        {
                            continue;
                        }
                        Row template = rows[index];
                        foreach (DataRow line in lines.Rows)
                        {
                            Row row = table.InsertRow(template, index++);
                            foreach (DataColumn column in lines.Columns)
                            {
                                row.ReplaceText("{" + column.ColumnName + "}", Convert.ToString(line[column]));
                            }
                        }
                        template.Remove();
                    }
                }
                DataTable head = data.Tables[0];
                if (head.Rows.Count > 0)
                {
                    foreach (DataColumn column in head.Columns)
                    {
                        document.ReplaceText("{" + column.ColumnName + "}", Convert.ToString(head.Rows[0][column]));
                    }
                }
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                document.SaveAs(filePath);
            }
        }
    }
}
