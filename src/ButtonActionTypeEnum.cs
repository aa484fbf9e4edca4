/// <summary>
/// Button actions: NONE at zero, then OPEN_WEB_PAGE and OPEN_SCENE.
/// </summary>
public enum ButtonActionTypeEnum
{
	NONE,
	OPEN_WEB_PAGE,
	OPEN_SCENE
}
