// Stand-in for the Unity engine: Application, SystemInfo, Screen, QualitySettings.
using System;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23,
        Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30,
        SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37,
        Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42, Hungarian = 18
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public static class Application
    {
        /// <summary>The folder named by GAME_DATA_DIR (default ./userdata), read at each access.</summary>
        public static string persistentDataPath
        {
            get
            {
                // The folder comes from the GAME_DATA_DIR environment variable, or "userdata"
                // under the working directory, and is created on each read, unlike Unity, which
                // returns a fixed folder chosen by the platform.
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = "userdata";
                dir = Path.GetFullPath(dir);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string identifier { get { return "com.standin.game"; } }
        public static string version { get { return "1.0"; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        /// <summary>
        /// Always true in this stub, unlike Unity, which gives false in the editor outside play
        /// mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }

        /// <summary>
        /// Only logs the address in this stub, where Unity opens it in the system browser or the
        /// app that handles it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void Quit() { Engine.QuitRequested = true; }
        /// <summary>
        /// The exit code is ignored in this stub, unlike Unity, where it becomes the exit code of
        /// the process.
        /// </summary>
        public static void Quit(int exitCode) { Engine.QuitRequested = true; }
    }

    public static class SystemInfo
    {
        /// <summary>Made once and kept in persistentDataPath.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "device-id");
                try
                {
                    if (File.Exists(file))
                    {
                        string id = File.ReadAllText(file).Trim();
                        if (id.Length > 0) return id;
                    }
                    // A random id kept in a file, unlike Unity, which derives it from the device
                    // itself.
                    string made = Guid.NewGuid().ToString("N");
                    File.WriteAllText(file, made);
                    return made;
                }
                catch (IOException)
                {
                    return "00000000000000000000000000000000";
                }
            }
        }

        public static string deviceName { get { return "stand-in"; } }
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 in this stub, where Unity reports the current window or display
        /// size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    /// <summary>Two quality levels: 0 "Low", 1 "High" (the starting level).</summary>
    public static class QualitySettings
    {
        static readonly string[] s_Names = { "Low", "High" };
        static int s_Level = 1;

        public static string[] names { get { return (string[])s_Names.Clone(); } }

        public static int GetQualityLevel() { return s_Level; }

        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            s_Level = Math.Max(0, Math.Min(s_Names.Length - 1, index));
        }

        public static void IncreaseLevel() { IncreaseLevel(false); }
        public static void IncreaseLevel(bool applyExpensiveChanges) { SetQualityLevel(s_Level + 1); }
        public static void DecreaseLevel() { DecreaseLevel(false); }
        public static void DecreaseLevel(bool applyExpensiveChanges) { SetQualityLevel(s_Level - 1); }

        internal static void ResetState() { s_Level = 1; }
    }
}
