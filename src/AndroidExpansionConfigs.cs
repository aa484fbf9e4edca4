/// <summary>
/// Holds mutable static settings: a key string, a screen orientation defaulting to portrait, and a
/// logging flag.
/// </summary>
public class AndroidExpansionConfigs
{
	public enum Orientation
	{
		LANDSCAPE,
		PORTRAIT
	}

	public static string PUBLIC_KEY = "YOUR_LICENSE_PUBLIC_KEY";

	public static AndroidExpansionConfigs.Orientation screenOrientation = AndroidExpansionConfigs.Orientation.PORTRAIT;

	public static bool SHOW_LOG = true;
}
