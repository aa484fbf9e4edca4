using System.Linq;
using AppData;

/// <summary>
/// The news screen that a NEWS push opens (SceneManager.DidReceiveRemotePush, with the push's extra_param: the news
/// id). It shows that news item out of the news that My Page's news dialog lists (NewsService.GetAllNewsAvailable):
/// its title and text. A news that is no longer shown leaves the screen empty. Back returns to the screen before, My
/// Page when the game was opened from the push.
/// </summary>
[BasicView]
public class SceneNewsNew : SceneContext
{
    private string _newsTitle = string.Empty;
    public string NewsTitle { get { return _newsTitle; } set { _newsTitle = value; NotifyProperty("NewsTitle", value); } }

    private string _details = string.Empty;
    public string Details { get { return _details; } set { _details = value; NotifyProperty("Details", value); } }

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }

    /// <summary>
    /// args[0] is the pushed news id.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        string newsId = args != null && args.Length > 0 ? args[0] as string : null;
        MasterNews news = SF.Get<NewsService>().GetAllNewsAvailable().FirstOrDefault(n => n.Id == newsId);
        NewsTitle = news != null ? news.Title : string.Empty;
        Details = news != null ? news.Content : string.Empty;
    }
}
