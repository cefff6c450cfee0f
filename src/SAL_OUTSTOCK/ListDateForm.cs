/*
 * Two plug-ins work together to stamp one date on many sales outbound bills. ListHWDate, on the
 * list, joins the selected primary keys with commas and opens form VRYF_QDRQ modally, passing them
 * as EntryPrimaryKeys. ListDateForm on the opened form reads that string in OnLoad. Its button
 * then writes the chosen date into F_SigningTime for those FIDs, and closing the form refreshes
 * the parent list.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS;
using Kingdee.BOS.ServiceHelper;
using System;
using Kingdee.BOS.DataEntity.Metadata.BusinessEntity.Basic;
using static NPOI.HSSF.Util.HSSFColor;
using System.Collections.Generic;
using NPOI.HPSF;
using NPOI.SS.Formula;
using Kingdee.BOS.Orm.DataEntity;
using GZ_RennoLix_ORDER.SqlManage;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Utils;
using Kingdee.BOS.Util;
using System.Data;
using System.Linq;
using Kingdee.BOS.Core.Bill.PlugIn;
using System.Windows.Media.Media3D;

namespace GZ_RennoLix_ORDER.SAL_OUTSTOCK
{
    [Description("动态窗口插件：选择日期批量更新销售出库单列表插件"), HotUpdate]
    public class ListDateForm : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// This holds the comma-joined bill ids from the list plug-in. It is set in OnLoad and is
        /// null when the parameter was not passed.
        /// </summary>
        private string ListFidS;
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ListFidS = Convert.ToString(View.OpenParameter.GetCustomParameter("EntryPrimaryKeys"));
        }
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            if (e.BarItemKey.EqualsIgnoreCase("VRYF_tbButton"))
            {
                // F_VRYF_Date_qtr is the date field on this form, and it must be filled before
                // anything is written.
                object vrydate = this.View.Model.GetValue("F_VRYF_Date_qtr");
                if (ObjectUtils.IsNullOrEmpty(vrydate))
                {
                    View.ShowMessage("请选择日期");
                    return;
                }
                // Only parts that parse as long are kept, so nothing but numbers is spliced into
                // the SQL. Kept parts are not trimmed, so "101, 102,x" becomes "101, 102". If no
                // part survives, the clause becomes IN ().
                string fids = string.Join(",", (ListFidS ?? "").Split(',').Where(id => long.TryParse(id.Trim(), out _)));
                var strSql = $@"
                update T_SAL_OUTSTOCK
                SET F_SigningTime = @SignTime
                WHERE FID IN ({fids})
            ";

                // The date is sent as its string form through the @SignTime parameter. No row
                // count is checked before the success message.
                DBServiceHelper.ExecuteDynamicObject(this.Context, strSql, null, null, System.Data.CommandType.Text, new SqlParam("@SignTime", KDDbType.String, Convert.ToString(vrydate)));
                View.ShowMessage("更新成功");
            }
        }
        public override void BeforeClosed(BeforeClosedEventArgs e)
        {
            base.BeforeClosed(e);
            // The refresh happens only when the parent is a list view, so the list shows the new
            // dates.
            if (!(View.ParentFormView is IListView parentView))
            {
                return;
            }

            parentView.Refresh();
        }
    }

    [Description("销售出库单批量更新货物日期#字段列表插件：点击按钮显示动态表单"), HotUpdate]
    public class ListHWDate : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            if (StringUtils.EqualsIgnoreCase(e.BarItemKey, "VRYF_tbButton_3"))
            {
                // The as cast gives null if this plug-in sits on a view that is not a list, and
                // the next line would then throw.
                var myView = this.View as IListView;
                var selectedRows = myView.SelectedRowsInfo;
                if (selectedRows == null || selectedRows.Count == 0)
                {
                    this.View.ShowMessage("列表中的销售出库单没有被选中");
                    return;
                }

                IEnumerable<string> primaryKeys = selectedRows.Select(n => n.PrimaryKeyValue);
                // For example, selected rows 101 and 102 become "101,102", the format that
                // ListDateForm splits on commas.
                string ids = string.Join(",", primaryKeys);
                DynamicFormShowParameter dynamicFormShowParameter = new DynamicFormShowParameter();
                dynamicFormShowParameter.OpenStyle.ShowType = ShowType.Modal;
                dynamicFormShowParameter.FormId = "VRYF_QDRQ";
                dynamicFormShowParameter.MultiSelect = false;
                // The key must match the EntryPrimaryKeys name read in OnLoad of the dynamic form
                // plug-in.
                dynamicFormShowParameter.CustomComplexParams.Add("EntryPrimaryKeys", ids);
                this.View.ShowForm(dynamicFormShowParameter);
            }
        }

    }
}
