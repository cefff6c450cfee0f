/*
 * This works like ListDateForm, but targets F_SFSignatureTime. ListSFDate's button VRYF_tbButton_5
 * sends the selected bill ids as EntryPrimaryKeys to form VRYF_SFDate, which is opened modally.
 * ListSFDateForm picks the ids up in OnLoad. Its button writes the picked date to every listed FID
 * and refreshes the parent list on close.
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
    [Description("动态窗口插件：选择日期批量更新销售出库单顺丰发货日期#列表插件"), HotUpdate]
    public class ListSFDateForm : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// This holds the comma-separated FIDs received from ListSFDate, and stays null if
        /// EntryPrimaryKeys was not supplied.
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
                // No date means an early return with a message, and no SQL runs.
                object vrydate = this.View.Model.GetValue("F_VRYF_Date_qtr");
                if (ObjectUtils.IsNullOrEmpty(vrydate))
                {
                    View.ShowMessage("请选择日期");
                    return;
                }
                // Each part must parse as a long to be kept, which keeps anything other than
                // digits out of the IN list. An input of "7,abc,9" yields "7,9". An input with no
                // numeric parts leaves the list empty.
                string fids = string.Join(",", (ListFidS ?? "").Split(',').Where(id => long.TryParse(id.Trim(), out _)));
                var strSql = $@"
                update T_SAL_OUTSTOCK
                SET F_SFSignatureTime = @SignTime
                WHERE FID IN ({fids})
            ";

                // The date goes in as its string form. The success message is shown without
                // checking how many rows changed.
                DBServiceHelper.ExecuteDynamicObject(this.Context, strSql, null, null, System.Data.CommandType.Text, new SqlParam("@SignTime", KDDbType.String, Convert.ToString(vrydate)));
                View.ShowMessage("更新成功");
            }
        }
        public override void BeforeClosed(BeforeClosedEventArgs e)
        {
            base.BeforeClosed(e);
            // The refresh only happens when the parent is a list view; any other parent just
            // closes.
            if (!(View.ParentFormView is IListView parentView))
            {
                return;
            }

            parentView.Refresh();
        }
    }

    [Description("销售出库单批量更新顺丰发货日期#字段列表插件：点击按钮显示动态表单"), HotUpdate]
    public class ListSFDate : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            if (StringUtils.EqualsIgnoreCase(e.BarItemKey, "VRYF_tbButton_5"))
            {
                // If the view is not an IListView, myView is null and reading SelectedRowsInfo
                // throws.
                var myView = this.View as IListView;
                var selectedRows = myView.SelectedRowsInfo;
                if (selectedRows == null || selectedRows.Count == 0)
                {
                    this.View.ShowMessage("列表中的销售出库单没有被选中");
                    return;
                }

                // The primary key values are joined with commas, matching the split done in
                // ListSFDateForm.
                IEnumerable<string> primaryKeys = selectedRows.Select(n => n.PrimaryKeyValue);
                string ids = string.Join(",", primaryKeys);
                DynamicFormShowParameter dynamicFormShowParameter = new DynamicFormShowParameter();
                dynamicFormShowParameter.OpenStyle.ShowType = ShowType.Modal;
                // VRYF_SFDate is opened modally, so the list waits until the date form closes and
                // refreshes it.
                dynamicFormShowParameter.FormId = "VRYF_SFDate";
                dynamicFormShowParameter.MultiSelect = false;
                dynamicFormShowParameter.CustomComplexParams.Add("EntryPrimaryKeys", ids);
                this.View.ShowForm(dynamicFormShowParameter);
            }
        }

    }
}
