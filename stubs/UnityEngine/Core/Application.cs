// Stand-in for UnityEngine.Application (Unity engine): paths, platform facts, log events and Quit for the host's loop.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        static int logDepth;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (logDepth > 2) return;
            logDepth++;
            try
            {
                try { logMessageReceived?.Invoke(condition, stackTrace, type); } catch { }
                try { logMessageReceivedThreaded?.Invoke(condition, stackTrace, type); } catch { }
            }
            finally { logDepth--; }
        }

        public static string persistentDataPath
        {
            get
            {
                // Unity fixes this path per platform and ignores environment variables.
                var path = Environment.GetEnvironmentVariable("NWP_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "NowhereProphet");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>
        /// Always LinuxPlayer here, whatever the host, unlike Unity, which reports the running
        /// platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isPlaying => true;
        public static bool isConsolePlatform => false;
        public static bool isMobilePlatform => false;
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage => SystemLanguage.English;

        /// <summary>
        /// Only logs the URL, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        public static void Quit() => EngineHost.Quit();
    }
}
