// Stand-in for the Unity engine (UnityEngine.Input): there is no input device, so nothing is pressed, no touch is down
// and the mouse is at (0,0). The host or a test may press a key for the next frame (PressKey, e.g. the Android back
// key as KeyCode.Escape).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly Dictionary<KeyCode, int> s_PressFrame = new Dictionary<KeyCode, int>();

        /// <summary>Makes GetKeyDown/GetKey/GetKeyUp(key) true during the next frame.</summary>
        public static void PressKey(KeyCode key) { s_PressFrame[key] = Time.frameCount + 1; }

        internal static void ResetState() { s_PressFrame.Clear(); }

        static bool Pressed(KeyCode key) { int f; return s_PressFrame.TryGetValue(key, out f) && f == Time.frameCount; }

        public static bool GetKeyDown(KeyCode key) { return Pressed(key); }
        /// <summary>
        /// In this stub GetKeyUp is true on the same frame as GetKeyDown, the frame after PressKey.
        /// In Unity, GetKeyUp is true only on the frame the key is released.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) { return Pressed(key); }
        public static bool GetKey(KeyCode key) { return Pressed(key); }
        /// <summary>
        /// Key names are ignored here, so this stays false even for a key pressed with PressKey.
        /// Unity reads the named key.
        /// </summary>
        public static bool GetKeyDown(string name) { return false; }
        public static bool GetKeyUp(string name) { return false; }
        public static bool GetKey(string name) { return false; }
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool anyKey { get { return s_PressFrame.ContainsValue(Time.frameCount); } }
        public static bool anyKeyDown { get { return anyKey; } }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
        public static bool mousePresent { get { return false; } }
        public static bool touchSupported { get { return true; } }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Touch GetTouch(int index) { throw new UnityException("Index out of bounds."); }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static Vector3 acceleration { get { return Vector3.zero; } }
        public static string inputString { get { return ""; } }
        public static LocationService location { get; } = new LocationService();
        public static Compass compass { get; } = new Compass();
        public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Portrait; } }
        public static void ResetInputAxes() { }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
    }

    public enum LocationServiceStatus { Stopped = 0, Initializing = 1, Running = 2, Failed = 3 }

    public struct LocationInfo
    {
        public float latitude { get; set; }
        public float longitude { get; set; }
        public float altitude { get; set; }
        public float horizontalAccuracy { get; set; }
        public float verticalAccuracy { get; set; }
        public double timestamp { get; set; }
    }

    /// <summary>The device's location: off unless set (by a test, or GAME_LOCATION="lat,lng" for the host); Start runs
    /// it when the user enabled it, and lastData is the position set.</summary>
    public class LocationService
    {
        public LocationService()
        {
            string[] p = (System.Environment.GetEnvironmentVariable("GAME_LOCATION") ?? "").Split(',');
            float lat, lng;
            if (p.Length == 2 && float.TryParse(p[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out lat)
                && float.TryParse(p[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out lng))
            {
                isEnabledByUser = true;
                lastData = new LocationInfo { latitude = lat, longitude = lng };
            }
        }
        public bool isEnabledByUser { get; set; }
        public LocationServiceStatus status { get; private set; } = LocationServiceStatus.Stopped;
        public LocationInfo lastData { get; set; }
        /// <summary>
        /// In this stub the status jumps straight to Running or Failed. In Unity, Start first
        /// reports Initializing, and the service takes time to run.
        /// </summary>
        public void Start() { status = isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed; }
        public void Start(float desiredAccuracyInMeters) { Start(); }
        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters) { Start(); }
        public void Stop() { status = LocationServiceStatus.Stopped; }
    }

    public class Compass
    {
        public bool enabled { get; set; }
        public float magneticHeading { get { return 0f; } }
        public float trueHeading { get { return 0f; } }
    }
}
