/*
 * Reads app and device details on Android through Unity's Java bridge. Each method builds an
 * AndroidJavaClass from a class name and calls one static method on it, returning that result
 * unchanged. Calls that need an Android context get it from getApplicationContext, which fetches
 * the context once and caches it in a static field. Platform and IsInBackground return fixed
 * values without calling into Java.
 */
using System;
using GarveTec;


public class LANBETOLogBinding
{


    /// <summary>
    /// Holds the cached application context; it stays null until the first getApplicationContext
    /// call.
    /// </summary>
    private static UnityEngine.AndroidJavaObject jObj = null;

    /// <summary>
    /// Guards the first fetch of the context so that only one thread performs it.
    /// </summary>
    private static object _alock = new Object();


    /// <summary>
    /// The outer check skips the lock once the context is cached. The inner check stops a second
    /// thread that also saw null from fetching the context again after the first thread has
    /// finished.
    /// </summary>
    public static UnityEngine.AndroidJavaObject getApplicationContext()
    {
        if (jObj ==null)
        {
            lock(_alock)
            {
                if(jObj ==null)
                {
					UnityEngine.AndroidJavaClass jcUtils = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.utils.UnityContextUtil");
                    jObj = jcUtils.CallStatic<UnityEngine.AndroidJavaObject>("getApplicationContext");
        
                }
            }
        
        }
        return jObj;
    }

    public static string ShortVersion()
    {
    // The cached context is passed as the argument to the Java static method.
    var context = getApplicationContext();

	UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.info.ApplicationInfo");
    return jc.CallStatic<string>("getShortVersion",context);
    }


    public static string LongVersion()
    {
		
		var context = getApplicationContext();
		UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.info.ApplicationInfo");
		return jc.CallStatic<string>("getLongVersion",context);

    }

    public static string BundleId()
    {
		var context = getApplicationContext();

		UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.info.ApplicationInfo");
		return jc.CallStatic<string>("getBundleId",context);
    }

    public static string ApplicationName()
    {
		var context = getApplicationContext();

		UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.info.ApplicationInfo");
		return jc.CallStatic<string>("getApplicationName",context);
    }

    public static string Platform()
    {

    // Fixed string for this binding, with no Java call.
    return "ANDROID";
    }
    public static string DeviceModel()
    {


		// This call passes no context, unlike the application-info calls.
		UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.info.DeviceInfo");
		return jc.CallStatic<string>("getDeviceModel");
    }


    public static string OsName()
    {



		UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.info.DeviceInfo");
		return jc.CallStatic<string>("getOSName");
    }
    public static string OsVersion()
    {

		UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.info.DeviceInfo");
		return jc.CallStatic<string>("getOSVersion");

    }
    public static string Carrier()
    {

		var context = getApplicationContext();
		UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.info.DeviceInfo");
		return jc.CallStatic<string>("getCarrier", context);
    }
    public static string DeviceResolution()
    {

		var context = getApplicationContext();
		UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.info.DeviceInfo");
		return jc.CallStatic<string>("getDeviceResolution", context);
    }

    public static string Dpi()
    {

		var context = getApplicationContext();
		UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.info.DeviceInfo");
		return jc.CallStatic<string>("getDensity", context);

    }

    public static string Locale()
    {

		UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.info.DeviceInfo");
		return jc.CallStatic<string>("getLocale");

    }
    public static string CpuArch()
    {

		UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.info.DeviceInfo");
		return jc.CallStatic<string>("getCpuArch");
    }


    /// <summary>
    /// Returns the int exactly as the Java method gives it; this side does not map it to any names.
    /// </summary>
    public static int ConnectionType()
    {

		var context = getApplicationContext();
		UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.info.DeviceInfo");
		return jc.CallStatic<int>("getConnectionType",  context);
    }


    /// <summary>
    /// MB
    /// </summary>
    public static long TotalMemory()
    {

		var context = getApplicationContext();
		UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.info.DeviceInfo");
		// The value is passed through unchanged, so its units are whatever the Java side returns.
		return jc.CallStatic<long>("getTotalMemory", context);
    }

    /// <summary>
    /// MB
    /// </summary>
    public static long FreeMemory()
    {
		var context = getApplicationContext();
		UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.info.DeviceInfo");
		return jc.CallStatic<long>("getFreeMemory", context);
    }
    /// <summary>
    /// G
    /// </summary>
    public static long TotalStorage()
    {

		var context = getApplicationContext();
		UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.info.DeviceInfo");
		// Like the memory calls, this returns the Java long without any conversion.
		return jc.CallStatic<long>("getTotalStorage", context);
    }
    /// <summary>
    /// G
    /// </summary>
    public static long FreeStorage()
    {

		var context = getApplicationContext();
		UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.info.DeviceInfo");
		return jc.CallStatic<long>("getFreeStorage", context);
    }
    /// <summary>
    /// 0-100
    /// </summary>
    public static int BatteryLevel()
    {
		var context = getApplicationContext();
		UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.info.DeviceInfo");
		// No clamping is done here, so any out-of-range value from Java passes straight through.
		return jc.CallStatic<int>("getBatteryLevel",  context);
    }

    public static string OpenGLESversion()
    {
		UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.info.DeviceInfo");
		return jc.CallStatic<string>("getOpenGLversion");
    }

    public static bool IsInBackground()
    {
        // Always false in this binding; nothing is queried.
        return false;
    }


    /// <summary>
    /// 是否越狱
    /// </summary>
    public static bool IsJailbroken()
    {

		UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.info.DeviceInfo");
		// The answer comes from the Java getIsRoot call.
		bool n = jc.CallStatic<bool>("getIsRoot");
		return n;
    }


    public static string IdentifierForVendor()
    {

		var context = getApplicationContext();
		UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.info.DeviceInfo");
		return jc.CallStatic<string>("getDeviceId", context);
    }

    public static  string IdentifierForVendorOld()
    {
		// Delegates to IdentifierForVendor, so both methods return the same ID.
		return IdentifierForVendor();
    }

    public static string IdentifierForAds()
    {

		var context = getApplicationContext();
		UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.info.DeviceInfo");
		return jc.CallStatic<string>("getIdentifierForAds", context);
    }
    /// <summary>
    /// UA
    /// </summary>
    public static string UserAgent()
    {
        var context = getApplicationContext();
        UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("android.gntlog.com.mainlib.info.DeviceInfo");
        // Returns the user-agent string from Java using the cached context.
        return jc.CallStatic<string>("getUserAgent", context);
    
    }

}
