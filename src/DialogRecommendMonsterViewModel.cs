/*
 * Builds the recommended-monster dialog for one selected area. PassParams takes the UserArea from
 * args[0] and first collects the monster ids named in the background priority lists of the
 * available gachas. It then walks the area's monster list and fills ListMonsters with at most five
 * entries, each flagged for ownership, for gacha availability and for whether a stage in the area
 * drops it. The first monster that resolves gives MonsterName. The area's active skill, or failing
 * that its passive skill, is exposed for display. Monster icon taps open a detail dialog, and
 * isCanClick blocks further taps until that dialog's close callback runs.
 */
using System;
using System.Collections.Generic;
using static CommonObj;
using AppData;
using UI;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using UnityEngine;

public class DialogRecommendMonsterViewModel : DialogContext
{
	/// <summary>
	/// Both services are fetched once, when the instance is created; StageService is fetched inside
	/// the loop instead.
	/// </summary>
	MonsterService monsterService = SF.Get<MonsterService>();
	GachaService gachaService = SF.Get<GachaService>();

	[SerializeField] private UserArea _curSelectArea = new UserArea();
	[SerializeField] private string _description = String.Empty;
	[SerializeField] private string _monsterName = String.Empty;
	[SerializeField] private bool _isShowActiveSkill = false;
	[SerializeField] private bool _isShowPassiveSkill = false;
	[SerializeField] private MasterSkill _masterActiveSkill;
	[SerializeField] private MasterPassiveSkill _masterPassiveSkill;
	[SerializeField] private string _activeSkillName = String.Empty;
	/// <summary>
	/// Guards OnIconMonsterClick so only one detail dialog opens at a time; PassParams and
	/// OnCloseSubDialog set it back to true.
	/// </summary>
	private bool isCanClick = true;
	/// <summary>
	/// Bound list the view renders; it is cleared and rebuilt on every PassParams call.
	/// </summary>
	public ObservableCollection<RecommendMonster> ListMonsters = new ObservableCollection<RecommendMonster>();

	public DialogRecommendMonsterViewModel()
	{
	}

	public UserArea CurSelectArea
	{
		get
		{
			return _curSelectArea;
		}
		
		set
		{
			_curSelectArea = value;
			NotifyProperty("CurSelectArea", value);
		}
	}

	public string Description
	{
		get
		{
			return _description;
		}
		
		set
		{
			_description = value;
			NotifyProperty("Description", value);
		}
	}

	public string MonsterName
	{
		get
		{
			return _monsterName;
		}
		
		set
		{
			_monsterName = value;
			NotifyProperty("MonsterName", value);
		}
	}

	public bool IsShowActiveSkill
	{
		get
		{
			return _isShowActiveSkill;
		}
		
		set
		{
			_isShowActiveSkill = value;
			NotifyProperty("IsShowActiveSkill", value);
		}
	}

	public bool IsShowPassiveSkill
	{
		get
		{
			return _isShowPassiveSkill;
		}
		
		set
		{
			_isShowPassiveSkill = value;
			NotifyProperty("IsShowPassiveSkill", value);
		}
	}

	public MasterSkill MasterActiveSkill
	{
		get
		{
			return _masterActiveSkill;
		}
		
		set
		{
			_masterActiveSkill = value;
			NotifyProperty("MasterActiveSkill", value);
		}
	}

	public MasterPassiveSkill MasterPassiveSkill
	{
		get
		{
			return _masterPassiveSkill;
		}
		
		set
		{
			_masterPassiveSkill = value;
			NotifyProperty("MasterPassiveSkill", value);
		}
	}

	public string ActiveSkillName
	{
		get
		{
			return _activeSkillName;
		}
		
		set
		{
			_activeSkillName = value;
			NotifyProperty("ActiveSkillName", value);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		// Skill flags and the click guard are reset so reopening with another area keeps nothing
		// from the previous one.
		IsShowActiveSkill = false;
		IsShowPassiveSkill = false;
		isCanClick = true;
		// args[0] is expected to be a UserArea with a MasterArea, since Hint is read from it right
		// after.
		CurSelectArea = args[0] as UserArea;
		Description = CurSelectArea.MasterArea.Hint;

		ListMonsters.Clear();
		int number = 0;

		// A null result is replaced by an empty list, which just leaves every gacha flag false.
		List<MasterGacha> gachaNotBonus = gachaService.GetAllGachaAvailable(false, false) ?? new List<MasterGacha>();
		// Distinct monster ids from every available gacha's priority list; the Contains check
		// keeps each id once.
		List<String> listMonsterTemp = new List<string>();

		foreach (MasterGacha gacha in gachaNotBonus)
		{
			if (gacha.MasterGachaBackground != null && gacha.MasterGachaBackground.PriorityList != null)
			{
				foreach (var p in gacha.MasterGachaBackground.PriorityList)
				{
					if (!String.IsNullOrEmpty(p.MonsterId) && !listMonsterTemp.Contains(p.MonsterId))
					{
						listMonsterTemp.Add(p.MonsterId);
					}
				}
			}
		}

		foreach(var monster in CurSelectArea.MasterArea.MonsterList)
		{
			// Monsters without a master record are skipped and count neither toward number nor
			// toward the five-entry cap.
			MasterMonster MonsterTemp = monsterService.FindMasterMonsterById(monster.Id);
	
			if (MonsterTemp != null)
			{
				number++;
				bool textKiller = false;

				// The monster is marked as a stage drop if any stage of the area lists its id in
				// MonsterRewardIds; the scan stops at the first match, and stages that fail to
				// resolve are ignored.
				for (int i = 0; i < CurSelectArea.MasterArea.StageList.Count; i++)
				{
					MasterStage masterStage = SF.Get<StageService>().FindMasterStage(CurSelectArea.MasterArea.StageList[i].Id);

					if (masterStage != null && masterStage.MonsterRewardIds.Contains(MonsterTemp.Id))
					{
						textKiller = true;
						break;
					}
				}

				// The area entry supplies the hint text and the button type, cast to int;
				// ownership and the gacha flag are checked by monster id.
				ListMonsters.Add(new RecommendMonster(MonsterTemp, monsterService.IsOwnerMonster(monster.Id), monster.Content, listMonsterTemp.Contains(monster.Id), (int)monster.ButtonType, textKiller));

				if (number == 1)
				{
					MonsterName = MonsterTemp.Title;
				}

				// Caps the list at five: an area with eight resolvable monsters shows only the
				// first five in MonsterList order.
				if (ListMonsters.Count >= 5)
				{
					break;
				}
			}
		}

		// The active skill wins: when both exist, only the active one is shown and
		// IsShowPassiveSkill stays false from the reset above.
		if (CurSelectArea.MasterArea.MasterActiveSkill != null)
		{
			IsShowActiveSkill = true;
			MasterActiveSkill = CurSelectArea.MasterArea.MasterActiveSkill;
			// The label is rich text: a sprite tag, the rarity number, a position tag, then the
			// skill title.
			ActiveSkillName = "<sprite=12>" + MasterActiveSkill.RarityTypeInt + "<pos=73>" + MasterActiveSkill.Title;
		}
		else if (CurSelectArea.MasterArea.MasterPassiveSkill != null)
		{
			IsShowPassiveSkill = true;
			MasterPassiveSkill = CurSelectArea.MasterArea.MasterPassiveSkill;
		}
	}

	/// <summary>
	/// The opener reads the callback codes: 0 for edit team, 1 for gacha, 2 for close.
	/// </summary>
	public void OnEditTeamClick()
	{
		DialogCallBack(0);
	}

	public void OnGachaClick()
	{
		DialogCallBack(1);
	}

	public void OnCloseDialog()
	{
		DialogCallBack(2);
	}

	/// <summary>
	/// Opens the detail dialog with the monster id, button type and gacha flag. Only
	/// OnCloseSubDialog or a new PassParams re-enables taps, and that includes the case where
	/// DataInstance is not a RecommendMonster.
	/// </summary>
	public void OnIconMonsterClick(BindingContext data)
	{
		if (isCanClick)
		{
			isCanClick = false;

			var dataPath = data.DataInstance as RecommendMonster;

			if (dataPath != null)
			{
				object[] param = new object[]
				{
					dataPath.CurMonster.Id,
					dataPath.CurShowBtn,
					dataPath.IsShowGachaText,
				};

				SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MONSTER_MAX_PARAM, DialogContext.CreateCallBacks(OnCloseSubDialog), param);
			}
		}
	}

	/// <summary>
	/// Close callback of the detail dialog; it re-enables icon taps.
	/// </summary>
	public void OnCloseSubDialog(params object[] args)
	{
		isCanClick = true;
	}
}
