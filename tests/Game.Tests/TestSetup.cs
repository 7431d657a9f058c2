using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// One data folder for the whole run; the engine is cleared before each test that asks.
    /// </summary>
    public static class TestSetup
    {
        public static readonly string DataDir;

        static TestSetup()
        {
            DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
            Directory.CreateDirectory(DataDir);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
            // Nothing answers here: a score report fails at once instead of looking up the code's ranking host.
            Environment.SetEnvironmentVariable("RANK_SERVER_URL", "http://127.0.0.1:1/RankService.ashx");
        }

        public static void Fresh()
        {
            UnityEngine.Engine.Reset();
            UnityEngine.PlayerPrefs.DeleteAll();
        }
    }
}
