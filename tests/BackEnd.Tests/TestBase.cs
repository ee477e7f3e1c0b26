using System;
using System.IO;
using talnenia.Common;
using talnenia.Controller;
using talnenia.Controller.SQLite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace talnenia.Tests
{
    /// <summary>
    /// Points the product's data folder, so the log and the user database, at a new temp folder.
    /// </summary>
    public abstract class TestBase
    {
        static TestBase()
        {
            TalneniaFolderPaths.AppDataFolder = Path.Combine(Path.GetTempPath(), "backend-tests-" + Guid.NewGuid());
        }

        protected static string Setting(string name)
        {
            return UserDBController.Instance.SelectValue(ControllerTables.UserSettingsTable, name);
        }

        protected static void Store(string name, string value)
        {
            UserDBController.Instance.InsertValue(ControllerTables.UserSettingsTable, name, value, true);
        }
    }
}
