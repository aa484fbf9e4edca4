/// <summary>
/// Names of the engine scenes the game loads (Application.LoadLevel / SceneManager.SwitchRealScene).
/// </summary>
public static class RealSceneDefine
{
    public const string START_GAME = "StartGame";
    public const string TITLE = "Title";
    public const string LOADING = "Loading";
    public const string SYNC = "Sync";
    public const string MY_PAGE = "MyPage";
    public const string RESET_GAME = "ResetGame";
}
