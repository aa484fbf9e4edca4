// Stand-in for the Unity engine (UnityEngine.Screen): a portrait phone screen (1080x1920 by default) whose settings are
// kept; SetResolution changes the size.
namespace UnityEngine
{
    /// <summary>
    /// Keeps every setting as written; safeArea is always the whole screen, the refresh rate is
    /// always 60, and SetResolution ignores preferredRefreshRate and changes only the stored size
    /// and full-screen flag.
    /// </summary>
    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 420f;
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool showCursor { get; set; } = true;
        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static Resolution[] resolutions { get { return new[] { currentResolution }; } }

        public static void SetResolution(int w, int h, bool fullscreen) { SetResolution(w, h, fullscreen, 0); }
        public static void SetResolution(int w, int h, bool fullscreen, int preferredRefreshRate)
        {
            width = w; height = h; fullScreen = fullscreen;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
