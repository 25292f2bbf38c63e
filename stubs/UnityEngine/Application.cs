// Stand-in for UnityEngine.Application and Screen: a desktop player whose data folder the host sets.
using System;
using System.IO;

namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public static class Application
    {
        static string dataPath;
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static event Action<bool> focusChanged;
        internal static void RaiseLog(string c, string s, LogType t) => logMessageReceived?.Invoke(c, s, t);

        /// The folder that persistentDataPath and PlayerPrefs keep to (set by the host; tests set a temporary one).
        public static string persistentDataPath
        {
            get
            {
                dataPath ??= Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Path.GetTempPath(), "game-data");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
        }
        public static void SetPersistentDataPath(string path) { dataPath = path; PlayerPrefs.Reload(); }

        public static string version { get; set; } = "1.0.0";
        public static bool isPlaying => true;
        public static bool runInBackground { get; set; }
        public static bool isQuitting { get; private set; }

        public static void Quit() => Quit(0);
        public static void Quit(int code)
        {
            if (wantsToQuit != null) foreach (Func<bool> f in wantsToQuit.GetInvocationList()) if (!f()) return;
            isQuitting = true;
            foreach (var b in EngineLoop.behaviours.ToArray()) b.Send("OnApplicationQuit");
            quitting?.Invoke();
        }
        internal static void ResetQuit() => isQuitting = false;

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Console.Error.WriteLine("OpenURL: " + url);
            // A stand-in server's page (on this machine, or a host STANDIN_HTTP_HOSTS maps) is visited as the player's browser
            // would, agreeing to what it asks (e.g. Twitch's sign-in, which redirects back to the game with a code).
            if (Uri.TryCreate(url, UriKind.Absolute, out _) && Uri.TryCreate(Networking.UnityWebRequest.MapHost(url), UriKind.Absolute, out var page) && page.IsLoopback)
                _ = Browse(page);
        }

        static readonly System.Net.Http.HttpClient browser = new System.Net.Http.HttpClient();

        static async System.Threading.Tasks.Task Browse(Uri page)
        {
            try { (await browser.GetAsync(page)).Dispose(); }
            catch (Exception e) { Console.Error.WriteLine("OpenURL: " + page + " failed: " + e.Message); }
        }

        /// Every address the game asked the system browser to open (there is no other browser here).
        public static readonly System.Collections.Generic.List<string> OpenedUrls = new System.Collections.Generic.List<string>();
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; fullScreenMode = mode; fullScreen = mode != FullScreenMode.Windowed; }
    }
}
