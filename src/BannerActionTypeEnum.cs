/// <summary>
/// Banner actions; OPEN_SCENE is zero, so it is the default action.
/// </summary>
public enum BannerActionTypeEnum
{
	OPEN_SCENE,
	OPEN_APP,
	OPEN_WEBVIEW,
	OPEN_WEB
}
