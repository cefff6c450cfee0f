/*
 * Gives database tests a base class that, on construction, empties the shared tables and captures
 * console output, plus helpers that insert and read rows through Bridge. Tests run one at a time
 * because the tables and Console.Out are shared by the whole process.
 */
using System;
using System.IO;
using System.Linq;
using HostStandIn;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Seeds and reads the shared database; each test starts from empty host tables.</summary>
    public abstract class DbTest
    {
        protected readonly Host Host = new Host();
        private readonly StringWriter output = new StringWriter();

        protected DbTest()
        {
            // Each table of the connected schema is emptied except t_tempmodelpath, so its rows
            // survive between tests.
            foreach (DynamicObject table in Bridge.Query("SELECT TABLE_NAME AS N FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME <> 't_tempmodelpath'"))
            {
                Bridge.Query("DELETE FROM `" + table["N"] + "`");
            }
            Console.SetOut(output);
        }

        /// <summary>What the host printed so far.</summary>
        protected string Output
        {
            get { return output.ToString(); }
        }

        /// <summary>Inserts one row: Row("T", "FID", 1, "FBILLNO", "X").</summary>
        protected static void Row(string table, params object[] columnsAndValues)
        {
            string[] columns = columnsAndValues.Where((_, i) => i % 2 == 0).Cast<string>().ToArray();
            // Columns and values alternate. For example, Row("T", "FID", 1, "FBILLNO", "X") gives
            // columns FID and FBILLNO and binds @FID=1 and @FBILLNO="X". An odd argument count
            // makes 2*i+1 run past the array and throw.
            SqlParam[] values = columns.Select((c, i) => new SqlParam("@" + c, KDDbType.String, columnsAndValues[2 * i + 1])).ToArray();
            Bridge.Query("INSERT INTO " + table + " (" + string.Join(",", columns) + ") VALUES (" + string.Join(",", columns.Select(c => "@" + c)) + ")", values);
        }

        /// <summary>One value: Value("SELECT F_AMOUNT AS V FROM T_SAL_ORDER WHERE FID = @p0", 1).</summary>
        protected static object Value(string sql, params object[] values)
        {
            return Bridge.Query(sql, values.Select((v, i) => new SqlParam("@p" + i, KDDbType.String, v)).ToArray())[0]["V"];
        }

        protected static decimal Number(string column, string table, object fid, string key = "FID")
        {
            // Convert.ToDecimal turns a null column value into 0, so a NULL reads as zero.
            return Convert.ToDecimal(Value("SELECT " + column + " AS V FROM " + table + " WHERE " + key + " = @p0", fid));
        }
    }
}
