// Stand-in for the ERP host's API: only the types and members that src/ calls, with the host's
// behaviour behind them written for this project. Not the host's own code.
using System;
using System.Collections.Generic;
using System.IO;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS
{
    /// <summary>The session a plug-in runs in.</summary>
    public class Context
    {
        public string DataCenterName { get; set; }
    }

    public enum KDDbType { String }

    /// <summary>A named value of a SQL text; the bridge hands it on under the same name.</summary>
    public class SqlParam
    {
        public SqlParam(string name, KDDbType type, object value)
        {
            Name = name;
            Type = type;
            Value = value;
        }

        public string Name { get; }
        public KDDbType Type { get; }
        public object Value { get; }
    }
}

namespace Kingdee.BOS.Orm.DataEntity
{
    /// <summary>Named values, names case-insensitive; reading a name it does not hold throws.</summary>
    public class DynamicObject
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string name]
        {
            get
            {
                if (!Values.TryGetValue(name, out object value))
                {
                    throw new KeyNotFoundException("DynamicObject has no value named " + name);
                }
                return value;
            }
            set { Values[name] = value; }
        }
    }

    public class DynamicObjectCollection : List<DynamicObject> { }
}

namespace Kingdee.BOS.Core
{
    /// <summary>One selected bill of an operation.</summary>
    public class ExtendedDataEntity
    {
        public ExtendedDataEntity(DynamicObject dataEntity) { DataEntity = dataEntity; }

        public DynamicObject DataEntity { get; }
    }

    public static class KeyConst
    {
        /// <summary>The host's folder for temporary files, below its working folder.</summary>
        public const string TEMPFILEPATH = "TempFile";
    }
}

namespace Kingdee.BOS.Util
{
    [AttributeUsage(AttributeTargets.Class)]
    public class HotUpdateAttribute : Attribute { }

    public static class StringUtils
    {
        public static bool EqualsIgnoreCase(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }
    }

    public static class ObjectUtils
    {
        public static bool IsNullOrEmpty(object value)
        {
            return value == null || value is DBNull || value.ToString().Length == 0;
        }
    }

    public static class PathUtils
    {
        /// <summary>The file in that folder under the host's working folder.</summary>
        public static string GetPhysicalPath(string dir, string fileName)
        {
            return Path.Combine(Directory.GetCurrentDirectory(), dir, fileName);
        }

        /// <summary>The same file as the relative address that the download form gets.</summary>
        public static string GetServerPath(string dir, string fileName)
        {
            return dir + "/" + fileName;
        }
    }
}

namespace Kingdee.BOS.Core.DynamicForm
{
    public enum ShowType { Modal, NonModal }

    public class OpenStyle
    {
        public ShowType ShowType { get; set; }
    }

    public class DynamicFormShowParameter
    {
        public string FormId { get; set; }
        public bool MultiSelect { get; set; }
        public OpenStyle OpenStyle { get; } = new OpenStyle();
        public Dictionary<string, object> CustomComplexParams { get; } = new Dictionary<string, object>();

        public object GetCustomParameter(string key)
        {
            return CustomComplexParams.TryGetValue(key, out object value) ? value : null;
        }
    }

    public interface IDynamicFormModel
    {
        DynamicObject DataObject { get; }
        object GetValue(string key);
        object GetValue(string key, int row);
        void SetValue(string key, object value);
        void SetValue(string key, object value, int row);
    }

    public interface IDynamicFormView
    {
        IDynamicFormModel Model { get; }
        DynamicFormShowParameter OpenParameter { get; }
        IDynamicFormView ParentFormView { get; }
        void ShowMessage(string message);
        void ShowErrMessage(string message);
        void ShowForm(DynamicFormShowParameter parameter);
        void UpdateView();
    }
}

namespace Kingdee.BOS.Core.List
{
    public class ListSelectedRow
    {
        public ListSelectedRow(string primaryKeyValue) { PrimaryKeyValue = primaryKeyValue; }

        public string PrimaryKeyValue { get; }
    }

    public class ListSelectedRowCollection : List<ListSelectedRow> { }

    public interface IListView : IDynamicFormView
    {
        ListSelectedRowCollection SelectedRowsInfo { get; }
        void Refresh();
    }
}

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class BeforeExecuteOperationTransaction : EventArgs
    {
        public BeforeExecuteOperationTransaction(Core.ExtendedDataEntity[] selectedRows) { SelectedRows = selectedRows; }

        public Core.ExtendedDataEntity[] SelectedRows { get; }
    }

    public class AfterExecuteOperationTransaction : EventArgs
    {
        public AfterExecuteOperationTransaction(Core.ExtendedDataEntity[] selectedRows) { SelectedRows = selectedRows; }

        public Core.ExtendedDataEntity[] SelectedRows { get; }
    }

    public class BarItemClickEventArgs : EventArgs
    {
        public BarItemClickEventArgs(string barItemKey) { BarItemKey = barItemKey; }

        public string BarItemKey { get; }
    }

    public class BeforeClosedEventArgs : EventArgs { }
}

namespace Kingdee.BOS.Core.Bill.PlugIn.Args
{
    public class BeforeSaveEventArgs : EventArgs { }
}

namespace Kingdee.BOS.Core.DynamicForm.PlugIn
{
    /// <summary>A plug-in of an operation (Audit, UnAudit); the host calls it around the operation.</summary>
    public abstract class AbstractOperationServicePlugIn
    {
        public Context Context { get; set; }

        public virtual void BeforeExecuteOperationTransaction(BeforeExecuteOperationTransaction e) { }

        public virtual void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e) { }
    }

    /// <summary>A plug-in of a form; the host calls it on the form's events.</summary>
    public abstract class AbstractDynamicFormPlugIn
    {
        public Context Context { get; set; }
        public IDynamicFormView View { get; set; }

        public virtual void OnLoad(EventArgs e) { }

        public virtual void BarItemClick(BarItemClickEventArgs e) { }

        public virtual void BeforeClosed(BeforeClosedEventArgs e) { }
    }
}

namespace Kingdee.BOS.Core.Bill.PlugIn
{
    public abstract class AbstractBillPlugIn : DynamicForm.PlugIn.AbstractDynamicFormPlugIn
    {
        public virtual void BeforeSave(Args.BeforeSaveEventArgs e) { }
    }
}

namespace Kingdee.BOS.Core.List.PlugIn
{
    public abstract class AbstractListPlugIn : DynamicForm.PlugIn.AbstractDynamicFormPlugIn { }
}
