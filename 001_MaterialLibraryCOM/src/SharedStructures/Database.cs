using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SQLite;
using System.IO;

namespace SharedStructures
{
    /// <summary>
    /// The current database (a type and a path) and the calls that run SQL on it. Every call opens
    /// its own connection on the current database and closes it again.
    /// </summary>
    public static class Database
    {
        private const string settingsFileName = "Database.settings";
        private static readonly string[] availableDBTypes = { "SQLite", "MSAccess", "MSAccess97" };

        private static string currentDBType = "SQLite";
        private static string currentDBPath = Path.Combine(AssemblyDirectory(), "Resources", "VelveVelMaterials.meb");

        /// <summary>
        /// Starts from the settings saved by SaveDatabaseSettings, where there are any.
        /// </summary>
        static Database()
        {
            string settingsPath = Path.Combine(AssemblyDirectory(), settingsFileName);
            if (File.Exists(settingsPath))
            {
                string[] settings = File.ReadAllLines(settingsPath);
                if (settings.Length >= 2)
                {
                    currentDBType = settings[0];
                    currentDBPath = settings[1];
                }
            }
        }

        private static string AssemblyDirectory()
        {
            return Path.GetDirectoryName(typeof(Database).Assembly.Location);
        }

        public static void SetDatabaseGlobals(string dbType, string dbPath)
        {
            currentDBType = dbType;
            currentDBPath = dbPath;
        }

        /// <summary>
        /// Keeps the current type and path beside the assembly, for a later process that sets none.
        /// </summary>
        public static void SaveDatabaseSettings()
        {
            File.WriteAllLines(Path.Combine(AssemblyDirectory(), settingsFileName), new[] { currentDBType, currentDBPath });
        }

        public static string[] GetAvailableDBTypes()
        {
            return (string[])availableDBTypes.Clone();
        }

        /// <summary>
        /// A new, closed connection of the given type; a null path means the current database.
        /// </summary>
        public static DbConnection CreateSQLConn(string dbType, string dbPath)
        {
            string path = Path.GetFullPath(dbPath ?? currentDBPath);
            switch (dbType)
            {
                case "SQLite":
                    return new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = path, FailIfMissing = true }.ConnectionString);
                case "MSAccess":
                    return new OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + path);
                case "MSAccess97":
                    return new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path);
                default:
                    throw new ArgumentException("Unknown database type: " + dbType);
            }
        }

        /// <summary>
        /// An adapter for sql on the database at dbPath, or on the current one when dbPath is
        /// empty. Fill opens and closes its connection.
        /// </summary>
        public static DbDataAdapter GetDataAdapter(string sql, string dbPath)
        {
            DbConnection conn = CreateSQLConn(currentDBType, string.IsNullOrEmpty(dbPath) ? null : dbPath);
            if (conn is OleDbConnection)
            {
                return new OleDbDataAdapter(sql, (OleDbConnection)conn);
            }
            return new SQLiteDataAdapter(sql, (SQLiteConnection)conn);
        }

        public static void FillDataSet(DataSet ds, string tableName, string sql)
        {
            GetDataAdapter(sql, "").Fill(ds, tableName);
        }

        /// <summary>
        /// Runs any statement; a query's rows are in Tables[0] of the result.
        /// </summary>
        public static DataSet executeSQL(string sql, bool silent)
        {
            DataSet ds = new DataSet();
            GetDataAdapter(sql, "").Fill(ds);
            return ds;
        }

        /// <summary>
        /// The first column of the first row as text: NULL gives "", no row gives defaultValue.
        /// </summary>
        public static string getSingleDBValue(string sql, string defaultValue)
        {
            using (DbConnection conn = CreateSQLConn(currentDBType, null))
            {
                conn.Open();
                DbCommand cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        return defaultValue;
                    }
                    return reader.IsDBNull(0) ? "" : Convert.ToString(reader.GetValue(0));
                }
            }
        }

        /// <summary>
        /// Doubles single quotes so the text can stand inside a SQL string literal.
        /// </summary>
        public static string formatSQL(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Restarts the numbering of table, where SQLite keeps one for it.
        /// </summary>
        public static void ResetTableIndex(string table)
        {
            using (DbConnection conn = CreateSQLConn(currentDBType, null))
            {
                conn.Open();
                DbCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = 'sqlite_sequence'";
                if (Convert.ToInt64(cmd.ExecuteScalar()) == 0)
                {
                    return;
                }

                cmd.CommandText = "DELETE FROM sqlite_sequence WHERE name = @name";
                DbParameter name = cmd.CreateParameter();
                name.ParameterName = "@name";
                name.Value = table;
                cmd.Parameters.Add(name);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
