using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using talnenia.Common;

namespace talnenia.Controller.SQLite
{
    /// <summary>
    /// The user database: one SQLite file in the product's data folder, created on first use.
    /// Each table is named after one of ControllerTables' names and holds name/value rows.
    /// </summary>
    public class UserDBController
    {
        public static readonly UserDBController Instance = new UserDBController();
        static readonly object DBLockObject = new object();
        HomePageTable m_HomePage = new HomePageTable { Data = new NameValueColumns[0] };

        /// <summary>
        /// True replaces a stored value; false keeps it.
        /// </summary>
        public void InsertValue(string table, string name, string value, bool replace)
        {
            Execute(table, "INSERT OR " + (replace ? "REPLACE" : "IGNORE") + " INTO [" + table + "] (Name, Value) VALUES (@name, @value)",
                name, value, command => command.ExecuteNonQuery());
        }

        /// <summary>
        /// The stored value, "" when there is none. HomePageTable answers from what
        /// PrepareHomePage loaded last.
        /// </summary>
        public string SelectValue(string table, string name)
        {
            if (table == ControllerTables.HomePageTable)
            {
                foreach (var row in m_HomePage.Data)
                {
                    if (row.Name == name) return row.Value;
                }
                return "";
            }
            return Execute(table, "SELECT Value FROM [" + table + "] WHERE Name = @name",
                name, "", command => command.ExecuteScalar() as string ?? "");
        }

        /// <summary>
        /// Loads HomePageTable's rows from the file, where another process may have written them.
        /// </summary>
        public void PrepareHomePage()
        {
            var table = ControllerTables.HomePageTable;
            m_HomePage = new HomePageTable
            {
                Data = Execute(table, "SELECT Name, Value FROM [" + table + "]", "", "", command =>
                {
                    var rows = new List<NameValueColumns>();
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            rows.Add(new NameValueColumns { Name = reader.GetString(0), Value = reader.GetString(1) });
                        }
                    }
                    return rows.ToArray();
                })
            };
        }

        /// <summary>
        /// Runs sql on the table, created when missing, with @name and @value as parameters.
        /// </summary>
        static T Execute<T>(string table, string sql, string name, string value, Func<SqliteCommand, T> run)
        {
            lock (DBLockObject)
            {
                Directory.CreateDirectory(TalneniaFolderPaths.AppDataFolder);
                using (var connection = new SqliteConnection("Data Source=" + Path.Combine(TalneniaFolderPaths.AppDataFolder, "UserDB.db")))
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = "CREATE TABLE IF NOT EXISTS [" + table + "] (Name TEXT PRIMARY KEY, Value TEXT)";
                    command.ExecuteNonQuery();
                    command.CommandText = sql;
                    command.Parameters.AddWithValue("@name", name ?? "");
                    command.Parameters.AddWithValue("@value", value ?? "");
                    return run(command);
                }
            }
        }
    }
}
