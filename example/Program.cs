using System;
using System.Linq;
using HostStandIn;
using Kingdee.BOS.Orm.DataEntity;

namespace Example
{
    /// <summary>
    /// Does the host's part as a user would: Example FORMID STEP...
    ///   list                  open the form's list (otherwise the bill form opens at the first field step)
    ///   Key=Value             set a field; Key.Prop=Value a property of a base-data field; Key#Row=Value an entry row's field
    ///   select=1,2            select bills in the list
    ///   click=KEY  save  close
    ///   Audit 1 2 / UnAudit 1 run an operation on bill ids
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var host = new Host();
            string formId = args[0];
            for (int i = 1; i < args.Length; i++)
            {
                string step = args[i];
                int equals = step.IndexOf('=');
                string key = equals < 0 ? step : step.Substring(0, equals);
                string value = equals < 0 ? null : step.Substring(equals + 1);
                if (step == "list")
                {
                    host.OpenList(formId);
                }
                else if (step == "save")
                {
                    (host.Top ?? host.OpenForm(formId)).Save();
                }
                else if (step == "close")
                {
                    host.Close();
                }
                else if (key == "select")
                {
                    ((ListView)host.Top).Select(value.Split(','));
                }
                else if (key == "click")
                {
                    (host.Top ?? host.OpenForm(formId)).Click(value);
                }
                else if (value != null)
                {
                    Set(host.Top ?? host.OpenForm(formId), key, value);
                }
                else
                {
                    string[] ids = args.Skip(i + 1).TakeWhile(a => a.All(char.IsDigit)).ToArray();
                    host.RunOperation(formId, step, ids);
                    i += ids.Length;
                }
            }
        }

        private static void Set(FormView view, string key, string value)
        {
            if (key.Contains('#'))
            {
                string[] parts = key.Split('#');
                view.Model.SetValue(parts[0], value, int.Parse(parts[1]));
            }
            else if (key.Contains('.'))
            {
                string[] parts = key.Split('.');
                var baseData = view.Model.GetValue(parts[0]) as DynamicObject ?? new DynamicObject();
                baseData[parts[1]] = value;
                view.Set(parts[0], baseData);
            }
            else
            {
                view.Set(key, value);
            }
        }
    }
}
