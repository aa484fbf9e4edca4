/// <summary>
/// NONE at 0, then four link targets from WEBVIEW to OPEN_SCENE.
/// </summary>
public enum LinkTypeEnum
{
	NONE,
	WEBVIEW,
	URL,
	OPEN_APP,
    OPEN_SCENE
}
