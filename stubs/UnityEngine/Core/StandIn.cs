// Stand-in for the Unity engine (UnityEngine): plain working replacement, not Unity's code.
// StandIn: the host's hooks (frame stepping, reset, settings, records); Time.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// What the host (the launcher or a test) drives: frames, reset between runs, and the settings
    /// Unity would take from the platform, read from the environment at first use.
    /// </summary>
    public static class StandIn
    {
        static string s_dataPath, s_persistentDataPath;
        static bool? s_isEditor, s_isDebugBuild;
        static int s_screenWidth, s_screenHeight;
        static IDictionary<string, string> s_webHosts;

        public static readonly List<string> Logs = new List<string>();
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested { get; internal set; }

        /// <summary>Raised by Reset, for the engine parts' own static state.</summary>
        internal static event Action OnReset;

        static string Env(string name)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? null : v;
        }

        static bool EnvFlag(string name) => Env(name) is string v ? v != "0" && !v.Equals("false", StringComparison.OrdinalIgnoreCase) : true;

        public static string DataPath
        {
            get => s_dataPath ??= Path.GetFullPath(Env("UNITY_DATA_PATH") ?? "Assets");
            set => s_dataPath = value == null ? null : Path.GetFullPath(value);
        }

        public static string PersistentDataPath
        {
            get => s_persistentDataPath ??= Path.GetFullPath(Env("UNITY_PERSISTENT_DATA_PATH") ??
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d",
                    "DefaultCompany", "Game"));
            set => s_persistentDataPath = value == null ? null : Path.GetFullPath(value);
        }

        public static bool IsEditor
        {
            get => s_isEditor ??= EnvFlag("UNITY_EDITOR");
            set => s_isEditor = value;
        }

        public static bool IsDebugBuild
        {
            get => s_isDebugBuild ??= EnvFlag("UNITY_DEBUG_BUILD");
            set => s_isDebugBuild = value;
        }

        public static int ScreenWidth
        {
            get { ReadScreen(); return s_screenWidth; }
            set { ReadScreen(); s_screenWidth = value; }
        }

        public static int ScreenHeight
        {
            get { ReadScreen(); return s_screenHeight; }
            set { ReadScreen(); s_screenHeight = value; }
        }

        static void ReadScreen()
        {
            if (s_screenWidth > 0) return;
            string[] wh = (Env("UNITY_SCREEN") ?? "1920x1080").Split('x');
            s_screenWidth = int.Parse(wh[0]);
            s_screenHeight = int.Parse(wh[1]);
        }

        /// <summary>Host name to "ip:port" (UNITY_WEB_HOSTS "a.example=127.0.0.1:8090,...").</summary>
        public static IDictionary<string, string> WebHosts
        {
            get
            {
                if (s_webHosts != null) return s_webHosts;
                s_webHosts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string pair in (Env("UNITY_WEB_HOSTS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0) s_webHosts[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
                }
                return s_webHosts;
            }
            set => s_webHosts = value;
        }

        /// <summary>Runs one frame of dt seconds.</summary>
        public static void Step(float dt = 1f / 60f) => Engine.Step(dt);

        /// <summary>Runs frames of 1/60 s for the given time.</summary>
        public static void RunFor(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds * 60f - 1e-3f);
            for (int i = 0; i < frames; i++) Engine.Step(1f / 60f);
        }

        /// <summary>Sends OnApplicationFocus(focus) to every active behaviour, as the platform would.</summary>
        public static void SetFocus(bool focus) => Engine.Broadcast("OnApplicationFocus", focus);

        /// <summary>
        /// Destroys every object (DontDestroyOnLoad ones too, without OnApplicationQuit) and clears
        /// time, PlayerPrefs in memory, scene state, asset caches and the records.
        /// </summary>
        public static void Reset()
        {
            Engine.Reset();
            PlayerPrefs.Forget();
            SceneManager.Reset();
            AssetFiles.Reset();
            lock (Logs) Logs.Clear();
            OpenedUrls.Clear();
            QuitRequested = false;
            OnReset?.Invoke();
        }
    }

    public static class Time
    {
        internal static double s_time, s_fixedTime;
        internal static float s_deltaTime;
        internal static int s_frameCount;

        public static float time => (float)(Engine.InFixed ? s_fixedTime : s_time);
        public static float deltaTime => Engine.InFixed ? fixedDeltaTime : s_deltaTime;
        public static float unscaledDeltaTime => s_deltaTime;
        public static int frameCount => s_frameCount;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }
}
