// Stand-in for the ERP host's database services: hands the plug-ins' SQL to MariaDB (standing in
// for SQL Server) through MySqlConnector, translating only the T-SQL forms that src/ uses.
using System;
using System.Data;
using System.Text.RegularExpressions;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using MySqlConnector;

namespace HostStandIn
{
    public static class Bridge
    {
        private static string Setting(string name, string fallback)
        {
            return Environment.GetEnvironmentVariable(name) ?? fallback;
        }

        /// <summary>The connection, from GZ_DB_* environment variables with defaults for this machine.</summary>
        public static string ConnectionString
        {
            get
            {
                return new MySqlConnectionStringBuilder
                {
                    Server = Setting("GZ_DB_HOST", "127.0.0.1"),
                    Port = uint.Parse(Setting("GZ_DB_PORT", "3317")),
                    Database = Setting("GZ_DB_NAME", "gz_erp"),
                    UserID = Setting("GZ_DB_USER", "gz"),
                    Password = Setting("GZ_DB_PASSWORD", "gz"),
                    CharacterSet = "utf8mb4",
                }.ConnectionString;
            }
        }

        /// <summary>Rewrites the T-SQL forms that the given SQL uses into MariaDB's.</summary>
        public static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"--(?=\S)", "-- ");
            sql = Regex.Replace(sql, @"\[([^\]\r\n]+)\]", "`$1`");
            // A procedure name over MariaDB's 64 characters (SQL Server takes 128) is cut to 64.
            sql = Regex.Replace(sql, @"\bEXEC\s+(\w+)\s*(.*?)\s*$",
                m => "CALL " + m.Groups[1].Value.Substring(0, Math.Min(64, m.Groups[1].Value.Length)) + "(" + m.Groups[2].Value + ")",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            sql = Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"\bUPDATE\s+(\w+)\s+SET\s+(.*?)\s+FROM\s+(.*?)\s*$", "UPDATE $3 SET $2", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        private static MySqlCommand Command(MySqlConnection connection, string sql, SqlParam[] parameters)
        {
            var command = new MySqlCommand(Translate(sql), connection);
            foreach (SqlParam parameter in parameters ?? new SqlParam[0])
            {
                // The KDDbType is not passed on: MySqlConnector infers the type from the value,
                // and null goes as DBNull.
                command.Parameters.AddWithValue(parameter.Name, parameter.Value ?? DBNull.Value);
            }
            return command;
        }

        /// <summary>Rows of the first result set, named by their column labels, DBNull as null.</summary>
        public static DynamicObjectCollection Query(string sql, params SqlParam[] parameters)
        {
            var rows = new DynamicObjectCollection();
            using (var connection = new MySqlConnection(ConnectionString))
            {
                connection.Open();
                using (MySqlCommand command = Command(connection, sql, parameters))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new DynamicObject();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        }
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }

        /// <summary>One table for each result set.</summary>
        public static DataSet QueryDataSet(string sql)
        {
            var dataSet = new DataSet();
            using (var connection = new MySqlConnection(ConnectionString))
            using (MySqlCommand command = Command(connection, sql, null))
            {
                new MySqlDataAdapter(command).Fill(dataSet);
            }
            return dataSet;
        }
    }
}

namespace Kingdee.BOS.ServiceHelper
{
    public static class DBServiceHelper
    {
        /// <summary>
        /// ctx, entityType, selector and cmdtype are ignored in this stub, so the text always runs
        /// as plain SQL on the Bridge connection rather than on the context's data center as in the
        /// host.
        /// </summary>
        public static DynamicObjectCollection ExecuteDynamicObject(Context ctx, string strSQL, object entityType = null, object selector = null, CommandType cmdtype = CommandType.Text, params SqlParam[] paramList)
        {
            return HostStandIn.Bridge.Query(strSQL, paramList);
        }

        public static DataSet ExecuteDataSet(Context ctx, string strSQL)
        {
            return HostStandIn.Bridge.QueryDataSet(strSQL);
        }
    }
}

namespace Kingdee.BOS.App.Data
{
    public static class DBUtils
    {
        public static DynamicObjectCollection ExecuteDynamicObject(Context ctx, string strSQL, object entityType = null, object selector = null, CommandType cmdtype = CommandType.Text, params SqlParam[] paramList)
        {
            return HostStandIn.Bridge.Query(strSQL, paramList);
        }
    }
}
