using System;
using System.IO;
using talnenia.Common;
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
    }
}
