// Stand-in for the ERP host program: reads registration.txt, loads the registered plug-in classes
// and calls their events as the host does for operations, saves, clicks, opened and closed forms.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Orm.DataEntity;

namespace HostStandIn
{
    public class Host
    {
        /// <summary>The header table of each bill whose operations run here.</summary>
        private static readonly Dictionary<string, string> HeaderTables = new Dictionary<string, string>
        {
            { "SAL_OUTSTOCK", "T_SAL_OUTSTOCK" }, { "SAL_RETURNSTOCK", "T_SAL_RETURNSTOCK" },
            { "AR_RECEIVEBILL", "T_AR_RECEIVEBILL" }, { "AR_REFUNDBILL", "T_AR_REFUNDBILL" },
            { "PRD_MO", "T_PRD_MO" }, { "PRD_PPBOM", "T_PRD_PPBOM" },
            { "SUB_SUBREQORDER", "T_SUB_REQORDER" }, { "SUB_PPBOM", "T_SUB_PPBOM" },
            { "IV_SALESIC", "T_IV_SALESIC" },
        };

        /// <summary>Lines of registration.txt: form, events, plug-in class, the view's own items.</summary>
        private readonly List<string[]> registrations;
        private readonly Stack<FormView> forms = new Stack<FormView>();

        public Host()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Context = new Context { DataCenterName = Environment.GetEnvironmentVariable("GZ_DATACENTER") ?? "本机数据中心" };
            registrations = File.ReadAllLines("registration.txt")
                .Select(line => line.Trim())
                .Where(line => line.Length > 0 && !line.StartsWith("#"))
                .Select(line => Regex.Split(line, @"\s+"))
                .ToList();
        }

        public Context Context { get; }

        /// <summary>The form on top, or null when none is open.</summary>
        public FormView Top
        {
            get { return forms.Count == 0 ? null : forms.Peek(); }
        }

        private List<string[]> Registered(string formId, string eventName)
        {
            return registrations.Where(r => r[0] == formId && r[1].Split(',').Contains(eventName)).ToList();
        }

        private List<T> PlugIns<T>(List<string[]> lines)
        {
            return lines.Select(r => (T)Activator.CreateInstance(Type.GetType(r[2], true))).ToList();
        }

        /// <summary>Runs an operation (Audit, UnAudit) on bills, with their plug-ins around it.</summary>
        public void RunOperation(string formId, string operation, params string[] billIds)
        {
            string status = operation == "Audit" ? "C" : operation == "UnAudit" ? "D" : null;
            if (status == null)
            {
                throw new NotSupportedException("operation " + operation);
            }
            ExtendedDataEntity[] rows = billIds.Select(id =>
            {
                var bill = new DynamicObject();
                bill["Id"] = long.Parse(id);
                return new ExtendedDataEntity(bill);
            }).ToArray();
            List<AbstractOperationServicePlugIn> plugIns = PlugIns<AbstractOperationServicePlugIn>(Registered(formId, operation));
            plugIns.ForEach(p => p.Context = Context);
            plugIns.ForEach(p => p.BeforeExecuteOperationTransaction(new BeforeExecuteOperationTransaction(rows)));
            foreach (string id in billIds)
            {
                // Each bill's status is written with its own UPDATE, and no transaction wraps this
                // and the plug-in calls. The host runs the operation inside a transaction.
                Bridge.Query("UPDATE " + HeaderTables[formId] + " SET FDOCUMENTSTATUS = @status WHERE FID = @FID",
                    new SqlParam("@status", KDDbType.String, status), new SqlParam("@FID", KDDbType.String, id));
            }
            plugIns.ForEach(p => p.AfterExecuteOperationTransaction(new AfterExecuteOperationTransaction(rows)));
            Console.WriteLine(operation + " " + formId + " " + string.Join(",", billIds));
        }

        /// <summary>Opens a bill form of that id on top.</summary>
        public FormView OpenForm(string formId)
        {
            return Open(new FormView(this, formId), "form", new DynamicFormShowParameter { FormId = formId }, null);
        }

        /// <summary>Opens the list of that form on top.</summary>
        public ListView OpenList(string formId)
        {
            return (ListView)Open(new ListView(this, formId), "list", new DynamicFormShowParameter { FormId = formId }, null);
        }

        private FormView Open(FormView view, string kind, DynamicFormShowParameter parameter, FormView parent)
        {
            List<string[]> lines = Registered(view.FormId, kind);
            view.OpenParameter = parameter;
            view.ParentFormView = parent;
            view.Items = lines.SelectMany(r => r.Skip(3)).ToList();
            view.PlugIns = PlugIns<AbstractDynamicFormPlugIn>(lines);
            forms.Push(view);
            foreach (AbstractDynamicFormPlugIn plugIn in view.PlugIns)
            {
                plugIn.Context = Context;
                plugIn.View = view;
                plugIn.OnLoad(EventArgs.Empty);
            }
            return view;
        }

        internal void Show(DynamicFormShowParameter parameter, FormView parent)
        {
            // This stub prints the download address instead of showing the host's download form.
            if (parameter.FormId == "BOS_FileDownload")
            {
                Console.WriteLine("下载文件: " + parameter.GetCustomParameter("url"));
            }
            else if (Registered(parameter.FormId, "form").Count == 0)
            {
                throw new InvalidOperationException("form " + parameter.FormId + " is not registered");
            }
            else
            {
                Open(new FormView(this, parameter.FormId), "form", parameter, parent);
            }
        }

        /// <summary>Closes the form on top.</summary>
        public void Close()
        {
            FormView view = forms.Peek();
            view.PlugIns.ForEach(p => p.BeforeClosed(new BeforeClosedEventArgs()));
            forms.Pop();
        }
    }

    public class Model : IDynamicFormModel
    {
        private readonly List<DynamicObject> rows = new List<DynamicObject>();

        public DynamicObject DataObject { get; } = new DynamicObject();

        public object GetValue(string key)
        {
            return DataObject.Values.TryGetValue(key, out object value) ? value : null;
        }

        public object GetValue(string key, int row)
        {
            return row < rows.Count && rows[row].Values.TryGetValue(key, out object value) ? value : null;
        }

        public void SetValue(string key, object value)
        {
            DataObject[key] = value;
        }

        public void SetValue(string key, object value, int row)
        {
            while (rows.Count <= row)
            {
                rows.Add(new DynamicObject());
            }
            rows[row][key] = value;
        }
    }

    public class FormView : IDynamicFormView
    {
        private readonly Host host;

        internal FormView(Host host, string formId)
        {
            this.host = host;
            FormId = formId;
        }

        public string FormId { get; }
        public IDynamicFormModel Model { get; } = new Model();
        public DynamicFormShowParameter OpenParameter { get; internal set; }
        public IDynamicFormView ParentFormView { get; internal set; }
        internal List<AbstractDynamicFormPlugIn> PlugIns { get; set; }

        /// <summary>The fields and buttons that the registration gives the view; none: any.</summary>
        internal List<string> Items { get; set; }

        private void Check(string item)
        {
            if (Items.Count > 0 && !Items.Contains(item))
            {
                throw new InvalidOperationException("form " + FormId + " has no " + item);
            }
        }

        /// <summary>Sets a field as a user would.</summary>
        public void Set(string key, object value)
        {
            Check(key);
            Model.SetValue(key, value);
        }

        /// <summary>Clicks a button: BarItemClick on the form's plug-ins.</summary>
        public void Click(string barItemKey)
        {
            Check(barItemKey);
            PlugIns.ForEach(p => p.BarItemClick(new BarItemClickEventArgs(barItemKey)));
        }

        /// <summary>Saves: BeforeSave on the form's plug-ins, then shows the form's values.</summary>
        public void Save()
        {
            // Saving here only raises BeforeSave and prints the model's header values. Nothing is
            // written to the database, unlike the host's save.
            PlugIns.OfType<AbstractBillPlugIn>().ToList().ForEach(p => p.BeforeSave(new BeforeSaveEventArgs()));
            foreach (KeyValuePair<string, object> value in Model.DataObject.Values)
            {
                Console.WriteLine(value.Key + " = " + value.Value);
            }
        }

        public void ShowMessage(string message)
        {
            Console.WriteLine("消息: " + message);
        }

        public void ShowErrMessage(string message)
        {
            Console.WriteLine("错误: " + message);
        }

        public void ShowForm(DynamicFormShowParameter parameter)
        {
            host.Show(parameter, this);
        }

        /// <summary>
        /// Empty in this stub; the host redraws the form from its model.
        /// </summary>
        public void UpdateView() { }
    }

    public class ListView : FormView, IListView
    {
        internal ListView(Host host, string formId) : base(host, formId) { }

        public ListSelectedRowCollection SelectedRowsInfo { get; } = new ListSelectedRowCollection();

        /// <summary>Selects the bills of these ids in the list.</summary>
        public void Select(params string[] ids)
        {
            SelectedRowsInfo.Clear();
            SelectedRowsInfo.AddRange(ids.Select(id => new ListSelectedRow(id)));
        }

        public void Refresh()
        {
            // Only prints here; the host reloads the list's rows.
            Console.WriteLine("列表已刷新: " + FormId);
        }
    }
}
