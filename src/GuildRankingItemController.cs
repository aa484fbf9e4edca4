/*
 * Backs one row of a guild ranking list. When a binding assigns DataInstance, the ranking is
 * stored, and if it is not null, GetDataGuildRanking asks the challenge service for the rank icon
 * and an up/down state. The up/down state reads the owning tabController, so that field must be
 * set before data arrives. The state is computed only for the current season in the global area.
 * OnClickDetail opens a guild achievement dialog with the ranking's guild info.
 */
using System;
using Foundation.Databinding.View;
using Foundation.Databinding.Model;

/// <summary>
/// Guild ranking item controller.
/// </summary>
public class GuildRankingItemController : ModuleContext, IBinding
{	
	public GuildRankingTabModule tabController;

	private AppData.GuildRanking _curGuildRanking;
	private UpDownRankingEnum _stateRanking;
	private AppData.ArenaRanking.ArenaIconTop _iconRankChallenge;

	public GuildRankingItemController(){}

	/// <summary>
	/// Resolved from the service locator on every access instead of being cached.
	/// </summary>
	private HeroesChallengeService challengeService {
		get {
			return SF.Get<HeroesChallengeService>();
		}
	}

	public object DataInstance {
		get {
			return _curGuildRanking;
		}
		set {
			// A null value clears the row but skips the recalculation below, so the icon and state
			// keep their previous values.
			CurGuildRanking = (AppData.GuildRanking)value;
			if (CurGuildRanking != null) {
				GetDataGuildRanking ();
			}
		}
	}

	public  AppData.GuildRanking CurGuildRanking {
		get {
			return _curGuildRanking;
		}
		set {
			_curGuildRanking = value;
			NotifyProperty ("CurGuildRanking", value);
		}
	}

	public UpDownRankingEnum StateRanking {
		get {
			return _stateRanking;
		}
		set {
			_stateRanking = value;
			NotifyProperty ("StateRanking", value);
		}
	}

	public AppData.ArenaRanking.ArenaIconTop IconRankChallenge {
		get {
			return _iconRankChallenge;
		}
		set {
			_iconRankChallenge = value;
			NotifyProperty ("IconRankChallenge", value);
		}
	}

	public void GetDataGuildRanking ()
	{
		// Each rank maps to an icon through the service, for example a top-rank icon for the
		// current rank.
		IconRankChallenge = challengeService.GetIconRank (CurGuildRanking.CurrentRank);

		// Old and current rank are compared only for the current season in the global area. Any
		// other season or area shows NONE.
		if ((tabController.IsCurrentSeason) && tabController.AreaSelected.Equals(GameDefine.AREA_ID_GLOBAL)) {
			StateRanking = challengeService.CheckStateRanking (CurGuildRanking.OldRank, CurGuildRanking.CurrentRank);
		} else {
			StateRanking = UpDownRankingEnum.NONE;
		}
	}

	public void OnClickDetail(){

		// Without guild info no dialog opens, so the click does nothing.
		if (CurGuildRanking != null && CurGuildRanking.GuildInfo != null) {
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_HEROES_CHALLENGE_GUILD_ACHIEVEMENT, null, new object[]{ CurGuildRanking.GuildInfo });
		}


	}
}
