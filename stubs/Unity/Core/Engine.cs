// Stand-in for Unity's engine statics: Time (driven by the player loop), Screen (a fixed
// 1136x640), Input (keys pressed by the host), Application (a desktop player; paths beside the
// running program), Debug (to stderr), SystemInfo, Handheld and GUI, and the enums the game names.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        static double s_time, s_realtime;

        public static float time => (float)s_time;
        public static float deltaTime { get; internal set; }
        public static float smoothDeltaTime { get; private set; }
        /// <summary>The unscaled time of the frames run so far (simulated, so a test may run fast).</summary>
        public static float realtimeSinceStartup => (float)s_realtime;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void BeginFrame(float unscaledDelta)
        {
            frameCount++;
            s_realtime += unscaledDelta;
            // As in Unity, a long frame counts at most a third of a second of game time.
            deltaTime = Math.Min(unscaledDelta, 1 / 3f) * timeScale;
            s_time += deltaTime;
            smoothDeltaTime = frameCount == 1 ? deltaTime : smoothDeltaTime + (deltaTime - smoothDeltaTime) * 0.2f;
        }

        internal static void Reset()
        {
            s_time = s_realtime = 0;
            deltaTime = smoothDeltaTime = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public static class Screen
    {
        public static int width => 1136;
        public static int height => 640;
    }

    public static class Input
    {
        public static Vector3 acceleration => Vector3.zero;

        /// <summary>No key is ever pressed: the host has no keyboard.</summary>
        public static bool GetKeyDown(KeyCode key) => false;
    }

    public static class Application
    {
        static string s_persistentDataPath;

        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        /// <summary>The Assets folder the build lays out beside the running program.</summary>
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Assets");

        /// <summary>A writable folder: by default "persistent" beside the program; the host may choose another (PlayerLoop.Reset).</summary>
        public static string persistentDataPath
        {
            get
            {
                s_persistentDataPath ??= Path.Combine(AppContext.BaseDirectory, "persistent");
                Directory.CreateDirectory(s_persistentDataPath);
                return s_persistentDataPath;
            }
        }

        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        internal static bool QuitRequested { get; private set; }

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        public static void Quit() => QuitRequested = true;

        internal static void Reset(string persistentDataPath)
        {
            QuitRequested = false;
            if (persistentDataPath != null) s_persistentDataPath = Path.GetFullPath(persistentDataPath);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogException(Exception exception) => Write("Exception", exception);

        static void Write(string level, object message)
        {
            lock (Console.Error) Console.Error.WriteLine("[" + level + "] " + (message ?? "Null"));
        }
    }

    public static class SystemInfo
    {
        static string s_id;

        /// <summary>A SHA-1 of /etc/machine-id (or of the host name): stable per machine.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_id != null) return s_id;
                string seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                return s_id = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(seed))).ToLowerInvariant();
            }
        }
    }

    public static class Handheld
    {
        public static void Vibrate() { }
    }

    public static class GUI
    {
        public static void DrawTexture(Rect position, Texture image) { }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

    public enum SystemLanguage { Chinese, English, ChineseSimplified, ChineseTraditional, Unknown }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum TextureFormat { RGB24, RGBA32, ARGB32 }

    public enum KeyCode { Escape }
}
