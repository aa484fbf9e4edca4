/*
 * Shows one guild summary. UpdateData turns a name, a guild rank, a score and a rank within the
 * guild into four bound strings. Each setter calls NotifyProperty under its own property name.
 */
using EnhancedUI.EnhancedScroller;
using Foundation.Databinding.View;
using UI;

public class GuildRankingAchievementView : ModuleContext
{
    private string _guildName;
    private string _guildRanking;
    private string _guildHightScore;
    private string _rankingInGuid;
    public string unitRanking = "<size=20>位";
    public string unitScore = "<size=20>Pt";
    public string GuildName
    {
        get { return _guildName; }
        set
        {
            _guildName = value;
            NotifyProperty("GuildName", _guildName);
        }
    }

    public string GuildRanking
    {
        get { return _guildRanking; }
        set
        {
            _guildRanking = value;
            NotifyProperty("GuildRanking", _guildRanking);
        }
    }

    public string GuildHightScore
    {
        get { return _guildHightScore; }
        set
        {
            _guildHightScore = value;
            NotifyProperty("GuildHightScore", _guildHightScore);
        }
    }

    public string RankingInGuid
    {
        get { return _rankingInGuid; }
        set
        {
            _rankingInGuid = value;
            NotifyProperty("RankingInGuid", _rankingInGuid);
        }
    }

    /// <summary>
    /// An empty or null name, and any rank of 0 or less, shows GameDefine.NONE_FIELD; the score is
    /// printed as is. For example, ("", 5, 900, 0) gives NONE_FIELD, "5" plus unitRanking, "900"
    /// plus unitScore, and NONE_FIELD plus unitRanking. Both ranks use unitRanking.
    /// </summary>
    public void UpdateData(string guildName, int guildRanking, long guildHightScore, int rakingInGuild)
    {
        GuildName = string.IsNullOrEmpty(guildName) ? GameDefine.NONE_FIELD : guildName;
        GuildRanking = (guildRanking > 0 ? guildRanking.ToString() : GameDefine.NONE_FIELD) + unitRanking;
        GuildHightScore = guildHightScore + unitScore;
        RankingInGuid = (rakingInGuild > 0 ?rakingInGuild.ToString() : GameDefine.NONE_FIELD)+ unitRanking;

    }
}
