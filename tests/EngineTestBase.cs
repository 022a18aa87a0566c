using System;
using System.IO;
using System.Reflection;
using Nortevik.ScriptableObjectDatabase;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NowhereProphet.Tests
{
    // Each test starts from an empty engine, with PlayerPrefs in a folder of its own.
    public abstract class EngineTestBase : IDisposable
    {
        /// <summary>
        /// This test's own data folder; Dispose deletes it.
        /// </summary>
        readonly string data;

        // The repo's Resources/ folder, as the stand-in's Resources.Load finds it.
        static EngineTestBase()
        {
            // A preset NWP_RESOURCES wins. Otherwise the search walks up from the test binaries to
            // the first folder that has a Resources child.
            if (Environment.GetEnvironmentVariable("NWP_RESOURCES") != null) return;
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "Resources"))) dir = dir.Parent;
            Environment.SetEnvironmentVariable("NWP_RESOURCES", Path.Combine(dir.FullName, "Resources"));
        }

        // What the game logged as an exception: a job runs through without one.
        protected readonly System.Collections.Generic.List<string> exceptions = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Only LogType.Exception is collected; logged errors and warnings do not fail a test.
        /// </summary>
        void CollectException(string message, string stackTrace, LogType type) { if (type == LogType.Exception) exceptions.Add(message + "\n" + stackTrace); }

        protected EngineTestBase()
        {
            // Subscribed before the resets below, so an exception logged during set-up also fails
            // the test.
            Application.logMessageReceived += CollectException;
            data = Path.Combine(Path.GetTempPath(), "nwp-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            // Set before the engine is reset, so PlayerPrefs and saves from this point on land in
            // this test's folder.
            Environment.SetEnvironmentVariable("NWP_DATA_PATH", data);
            EngineHost.Reset();
            // The game's asset caches outlive a scene, as in Unity; a test starts with none.
            typeof(DatabaseFactory).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // The resource cache is cleared as well, so an asset cached by one test cannot satisfy
            // a load in the next.
            NowhereProphet.ResourceManager.Clear();
            // Each test plays as a new player: services and progress start again from its own data folder.
            typeof(GameServiceHelper).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            typeof(NowhereProphet.Progress.GameProgress).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            // Total stats are cleared too; tests that count games still read a value first and
            // compare against it.
            Nortevik.Stats.GameStats.ClearScope(Nortevik.Stats.GameStatsScope.Total);
            // Every static field of DataTransfer is cast to IDictionary. A static field of any
            // other type would throw InvalidCastException here.
            foreach (FieldInfo values in typeof(DataTransfer).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
                ((System.Collections.IDictionary)values.GetValue(null)).Clear();
        }

        // The game scene as the menu starts it (a new game, or Continue when loadGame), with help turned off in the options: no tutorial popup pauses the game.
        protected static void LoadGameScene(bool loadGame = false)
        {
            Program.RegisterScenes();
            PlayerPrefs.SetInt("helpDisabled", 1);
            DataTransfer.Set("loadGame", loadGame);
            UnityEngine.SceneManagement.SceneManager.LoadScene(2);
            // 120 frames give the scene time to finish its start-up before a test reads its
            // objects.
            EngineHost.RunFrames(120);
        }

        public void Dispose()
        {
            Application.logMessageReceived -= CollectException;
            // Cleanup runs before the assertion, so the handler is removed and the folder deleted
            // even when logged exceptions fail the test.
            EngineHost.Reset();
            Directory.Delete(data, true);
            Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
        }
    }
}
