// Stand-in for the Unity engine's device facts (UnityEngine.SystemInfo, QualitySettings, Handheld): a fixed Android phone
// whose settings are kept. deviceUniqueIdentifier is made once per data folder and kept in a file there. Vibrate is
// counted (Handheld.VibrateCount).
using System;
using System.IO;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";

        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.DataFolder, "device-id.txt");
                try
                {
                    if (File.Exists(file))
                    {
                        string id = File.ReadAllText(file).Trim();
                        if (id.Length > 0) return id;
                    }
                    string n = Guid.NewGuid().ToString("N");
                    File.WriteAllText(file, n);
                    return n;
                }
                catch (IOException) { return "0000000000000000000000000000000"; }
            }
        }
        public static string deviceModel { get; set; } = "Generic Android Phone";
        public static string deviceName { get; set; } = "android";
        public static string operatingSystem { get; set; } = "Android OS 9 / API-28";
        public static OperatingSystemFamily operatingSystemFamily { get { return OperatingSystemFamily.Other; } }
        public static int systemMemorySize { get; set; } = 4096;
        public static int graphicsMemorySize { get; set; } = 1024;
        public static string graphicsDeviceName { get; set; } = "Stand-in GPU";
        public static string graphicsDeviceVendor { get; set; } = "Stand-in";
        public static string graphicsDeviceVersion { get; set; } = "OpenGL ES 3.0";
        public static int graphicsShaderLevel { get { return 30; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return "ARMv8"; } }
        public static int processorFrequency { get { return 2000; } }
        public static int maxTextureSize { get { return 8192; } }
        public static bool supportsGyroscope { get { return false; } }
        public static bool supportsVibration { get { return true; } }
        public static bool supportsLocationService { get { return true; } }
        public static bool supportsAccelerometer { get { return true; } }
        public static bool supportsImageEffects { get { return true; } }
        public static bool supportsRenderTextures { get { return true; } }
        public static int supportedRenderTargetCount { get { return 4; } }
        /// <summary>
        /// Always 1 here. Unity reports the device's actual charge, and -1 where the level is
        /// unavailable.
        /// </summary>
        public static float batteryLevel { get { return 1f; } }
        /// <summary>
        /// Every texture and render-texture format counts as supported here. Unity answers by what
        /// the device's graphics hardware actually supports.
        /// </summary>
        public static bool SupportsTextureFormat(TextureFormat format) { return true; }
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
    }

    public enum OperatingSystemFamily { Other = 0, MacOSX = 1, Windows = 2, Linux = 3 }

    public static class QualitySettings
    {
        static int s_Level = 2;
        public static string[] names { get; } = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        public static int GetQualityLevel() { return s_Level; }
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = Mathf.Clamp(index, 0, names.Length - 1); }
        public static void IncreaseLevel() { IncreaseLevel(false); }
        public static void IncreaseLevel(bool applyExpensiveChanges) { SetQualityLevel(s_Level + 1); }
        public static void DecreaseLevel() { DecreaseLevel(false); }
        public static void DecreaseLevel(bool applyExpensiveChanges) { SetQualityLevel(s_Level - 1); }
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static int shadowCascades { get; set; }
        public static float shadowDistance { get; set; } = 40f;
        public static int pixelLightCount { get; set; } = 1;
        public static int masterTextureLimit { get; set; }
        public static float lodBias { get; set; } = 1f;
        public static int maxQueuedFrames { get; set; } = 2;
        public static bool softParticles { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; }
    }

    public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }

    public static class Handheld
    {
        public static int VibrateCount { get; private set; }
        public static void Vibrate() { VibrateCount++; }
        /// <summary>
        /// PlayFullScreenMovie and the activity-indicator calls do nothing here. On a real handheld
        /// Unity plays the movie or shows the indicator.
        /// </summary>
        public static void PlayFullScreenMovie(string path) { }
        public static void SetActivityIndicatorStyle(int style) { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
        public static bool use32BitDisplayBuffer { get; set; } = true;
    }
}
