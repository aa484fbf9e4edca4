/*
 * Binds one row of the personal ranking list. Setting DataInstance casts the object to a personal
 * ranking entry, then works out the rank icon and the up or down arrow from the season and area of
 * tabController. A tap on the row opens the personal achievement dialog for that entry's user.
 */
using Foundation.Databinding.Model;

public class PersonalRankingItemController : ModuleContext, IBinding
{
    public PersonalRankingTabModule tabController;

    private AppData.PersonalRanking _curPersonalRanking;
    private UpDownRankingEnum _stateRanking;
    private AppData.ArenaRanking.ArenaIconTop _iconRankChallenge;

    private HeroesChallengeService challengeService => SF.Get<HeroesChallengeService>();

    public object DataInstance
    {
        get { return _curPersonalRanking; }
        // A non-null value refreshes the icon and arrow, while null clears the entry and leaves
        // them as they were. An object of another type throws on the cast.
        set
        {
            CurPersonalRanking = (AppData.PersonalRanking) value;
            if (CurPersonalRanking != null)
            {
                GetDataUserRanking();
            }
        }
    }

    public AppData.PersonalRanking CurPersonalRanking
    {
        get { return _curPersonalRanking; }
        set
        {
            _curPersonalRanking = value;
            NotifyProperty("CurPersonalRanking", value);
        }
    }

    public UpDownRankingEnum StateRanking
    {
        get { return _stateRanking; }
        set
        {
            _stateRanking = value;
            NotifyProperty("StateRanking", value);
        }
    }

    public AppData.ArenaRanking.ArenaIconTop IconRankChallenge
    {
        get { return _iconRankChallenge; }
        set
        {
            _iconRankChallenge = value;
            NotifyProperty("IconRankChallenge", value);
        }
    }

    public void GetDataUserRanking()
    {
        // Requires CurPersonalRanking and tabController to be set. The arrow compares the old and
        // current rank only for the current season in the global area; otherwise it shows NONE.
        IconRankChallenge = challengeService.GetIconRank(CurPersonalRanking.CurrentRank);
        if (tabController.IsCurrentSeason && tabController.AreaSelected.Equals(GameDefine.AREA_ID_GLOBAL))
        {
            StateRanking = challengeService.CheckStateRanking(CurPersonalRanking.OldRank, CurPersonalRanking.CurrentRank);
        }
        else
        {
            StateRanking = UpDownRankingEnum.NONE;
        }
    }

    public void OnClickDetail()
    {
        // Both the entry and its user info must exist, or the tap does nothing.
        if (CurPersonalRanking != null && CurPersonalRanking.UserInfo != null)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_HEROES_CHALLENGE_PERSONAL_ACHIEVEMENT, null,
                CurPersonalRanking.UserInfo);
        }
    }
}
