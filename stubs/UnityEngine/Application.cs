// Stand-in for the Unity engine (UnityEngine.Application): paths under a writable data folder set by the host, the
// platform (Android), identity and version, network reachability, scene loading by name (through SceneRegistry),
// OpenURL and Quit (both recorded), and the log event that Debug raises.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string s_DataFolder;
        internal static bool s_Quit;
        static readonly List<string> s_OpenedUrls = new List<string>();

        /// <summary>The writable folder under which persistentDataPath, temporaryCachePath and dataPath lie. Default: a
        /// folder in the system temp directory.</summary>
        public static string DataFolder
        {
            get
            {
                if (s_DataFolder == null) SetDataFolder(Path.Combine(Path.GetTempPath(), "unity-standin-data"));
                return s_DataFolder;
            }
            set { SetDataFolder(value); }
        }

        public static void SetDataFolder(string folder)
        {
            s_DataFolder = Path.GetFullPath(folder);
            Directory.CreateDirectory(s_DataFolder);
            PlayerPrefs.Reload();
        }

        static string Sub(string name)
        {
            string p = Path.Combine(DataFolder, name);
            Directory.CreateDirectory(p);
            return p;
        }

        public static string persistentDataPath { get { return Sub("persistent"); } }
        public static string temporaryCachePath { get { return Sub("cache"); } }
        public static string dataPath { get { return Sub("data"); } }
        /// <summary>The files shipped with the game: the StreamingAssets folder beside Resources.RootFolder.</summary>
        public static string streamingAssetsPath { get { return Path.GetFullPath(Path.Combine(Resources.RootFolder, "..", "StreamingAssets")); } }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static bool isConsolePlatform { get { return false; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get { return true; } }
        public static string identifier { get; set; } = "com.example.game";
        public static string bundleIdentifier { get { return identifier; } }
        public static string version { get; set; } = "1.0.0";
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "Company";
        public static string unityVersion { get { return "5.6.0f1"; } }
        public static string cloudProjectId { get { return ""; } }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Always true in this stub; Unity returns false when the built application has been
        /// altered.
        /// </summary>
        public static bool genuine { get { return true; } }
        public static bool genuineCheckAvailable { get { return true; } }
        public static string absoluteURL { get { return ""; } }
        public static bool isShowingSplashScreen { get { return false; } }

        // ---- scenes ----
        public static string loadedLevelName { get { return SceneRegistry.LoadedSceneName; } }
        public static int loadedLevel { get { return SceneRegistry.LoadedSceneIndex; } }
        public static int levelCount { get { return SceneRegistry.Count; } }
        public static bool isLoadingLevel { get { return SceneRegistry.IsLoading; } }
        public static void LoadLevel(string name) { SceneRegistry.Request(name, null); }
        public static void LoadLevel(int index) { SceneRegistry.Request(SceneRegistry.NameAt(index), null); }
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            AsyncOperation op = new AsyncOperation();
            SceneRegistry.Request(levelName, op);
            return op;
        }
        public static AsyncOperation LoadLevelAsync(int index) { return LoadLevelAsync(SceneRegistry.NameAt(index)); }
        public static bool CanStreamedLevelBeLoaded(string levelName) { return SceneRegistry.IsRegistered(levelName); }

        // ---- recorded actions ----
        /// <summary>Every URL passed to OpenURL, in order.</summary>
        public static List<string> OpenedUrls { get { return s_OpenedUrls; } }
        public static void OpenURL(string url) { lock (s_OpenedUrls) s_OpenedUrls.Add(url); }

        /// <summary>True once Quit was called (or EngineLoop.Quit).</summary>
        public static bool HasQuit { get { return s_Quit; } }
        public static void Quit() { EngineLoop.Quit(); }
        /// <summary>
        /// The exit code is ignored here, unlike Unity, which hands it to the process as it exits.
        /// </summary>
        public static void Quit(int exitCode) { EngineLoop.Quit(); }
        public static void CancelQuit() { s_Quit = false; }

        /// <summary>
        /// Both bodies are empty in this stub; Unity passes these calls to JavaScript in the
        /// hosting web page.
        /// </summary>
        public static void ExternalCall(string functionName, params object[] args) { }
        public static void ExternalEval(string script) { }
        /// <summary>
        /// Always true here, whatever the mode; Unity reports whether the user actually granted
        /// webcam or microphone access.
        /// </summary>
        public static bool HasUserAuthorization(UserAuthorization mode) { return true; }
        /// <summary>
        /// The returned operation is already complete and nothing is asked, unlike Unity, which
        /// prompts the user.
        /// </summary>
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) { AsyncOperation op = new AsyncOperation(); op.Complete(); return op; }
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            if (delegateMethod != null) delegateMethod("", false, "not supported");
            return false;
        }

        // ---- log ----
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action<bool> focusChanged;
        public static event Action quitting;

        [Obsolete("Use logMessageReceived")]
        public static void RegisterLogCallback(LogCallback handler) { logMessageReceived += handler; }

        [ThreadStatic] static bool t_InLog;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (t_InLog) return;
            t_InLog = true;
            try
            {
                // Both events fire on whatever thread logs, so logMessageReceived can run off the
                // main thread here, unlike Unity, which raises it only on the main thread.
                LogCallback a = logMessageReceived, b = logMessageReceivedThreaded;
                if (a != null) a(condition, stackTrace, type);
                if (b != null) b(condition, stackTrace, type);
            }
            catch (Exception e) { Console.Out.WriteLine("[Exception in log handler] " + e); }
            finally { t_InLog = false; }
        }

        internal static void ResetState()
        {
            s_Quit = false;
            lock (s_OpenedUrls) s_OpenedUrls.Clear();
        }
    }

    public enum UserAuthorization { WebCam = 1, Microphone = 2 }
}
