/*
 * Returns the SDK's fixed name and version strings.
 */
namespace GarveTec
{
    public class LANBETOSdkInfo
    {
        public static string SdkVersion()
        {
            return "0.0.9";
        }

        public static string SdkName()
        {
            return "LANBETOLog";
        }

    }
}
