// Stands in for UnityEngine.Application, Time, Screen (+Resolution), Random and RuntimePlatform: the editor application's paths and clocks.
using System;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        English = 10,
        Unknown = 43
    }

    public static class Application
    {
        /// <summary>The project folder (UnityStub.HostState.ProjectFolder, else the working directory), with forward slashes.</summary>
        private static string ProjectFolder
        {
            get
            {
                var folder = UnityStub.HostState.ProjectFolder;
                if (string.IsNullOrEmpty(folder)) folder = Directory.GetCurrentDirectory();
                return Path.GetFullPath(folder).Replace('\\', '/').TrimEnd('/');
            }
        }

        public static string dataPath => ProjectFolder + "/Assets";

        public static string streamingAssetsPath => dataPath + "/StreamingAssets";

        /// <summary>the folder exists, as the engine makes it</summary>
        public static string persistentDataPath => Directory.CreateDirectory(ProjectFolder + "/Library/PersistentData").FullName;

        public static string temporaryCachePath => ProjectFolder + "/Temp";

        public static string consoleLogPath => ProjectFolder + "/Logs/Editor.log";

        /// <summary>False: the host is the editor in edit mode (the editor's play-mode switch may set it).</summary>
        public static bool isPlaying { get; internal set; }

        public static bool isEditor => true;

        public static bool isFocused => true;

        public static bool isBatchMode => false;

        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsEditor : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXEditor : RuntimePlatform.LinuxEditor;

        /// <summary>
        /// A fixed string here; Unity reports the version of the running editor.
        /// </summary>
        public static string unityVersion => "2021.3.0f1";

        public static string version => "1.0";

        public static string productName => Path.GetFileName(ProjectFolder);

        public static string companyName => "DefaultCompany";

        public static string identifier => "com." + companyName + "." + productName;

        public static SystemLanguage systemLanguage => SystemLanguage.English;

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; } = true;

        /// <summary>No browser here: the address is printed.</summary>
        public static void OpenURL(string url) => Console.Out.WriteLine("[OpenURL] " + url);

        public static void Quit() => Console.Out.WriteLine("[Quit]");

        public static void Quit(int exitCode) => Console.Out.WriteLine("[Quit] " + exitCode);
    }

    public static class Time
    {
        public static float realtimeSinceStartup => (float) UnityStub.HostState.Now;

        public static double realtimeSinceStartupAsDouble => UnityStub.HostState.Now;

        /// <summary>
        /// Here time is real time since start, not the frame's start time, deltaTime is a fixed
        /// 0.02, and neither is scaled by timeScale, unlike Unity.
        /// </summary>
        public static float time => realtimeSinceStartup;

        public static double timeAsDouble => realtimeSinceStartupAsDouble;

        public static float unscaledTime => realtimeSinceStartup;

        public static float deltaTime => 0.02f;

        public static float unscaledDeltaTime => 0.02f;

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; internal set; }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed values here; Unity reports the actual window or display.
        /// </summary>
        public static int width => 1920;

        public static int height => 1080;

        public static float dpi => 96f;

        public static Resolution currentResolution => new Resolution {width = width, height = height, refreshRate = 60};
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        /// <summary>
        /// System.Random is used, so a seed gives other numbers than Unity's generator does with
        /// that seed.
        /// </summary>
        public static void InitState(int seed) => generator = new System.Random(seed);

        public static float value => (float) generator.NextDouble();

        /// <summary>Between min and max, both inclusive.</summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float) generator.NextDouble() * (maxInclusive - minInclusive);

        /// <summary>Between min (inclusive) and max (exclusive); min when max is not above it.</summary>
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : generator.Next(minInclusive, maxExclusive);

        public static Vector2 insideUnitCircle
        {
            get
            {
                var angle = value * Mathf.PI * 2f;
                var radius = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
            }
        }

    }
}
