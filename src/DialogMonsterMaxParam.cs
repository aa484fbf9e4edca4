/*
 * Shows a monster's detail dialog. PassParams reads the monster id, a mode number and an icon
 * flag, and must run before BeforeShow. BeforeShow looks the monster up, sizes the scroll, mask
 * and main panels, and fills the bound skill lists. For rarity FIVE or SIX monsters that have a
 * growth id list, GetListSkill splits skills into a base list and two tabs, and
 * CheckActiveSkillAwake then fills the awake list and toggles its tab. The action button either
 * opens a material dialog (mode 2) or jumps to the gacha scene, and IsBlock with a half-second
 * coroutine keeps repeated taps out.
 */
using Foundation.Databinding.Model;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class DialogMonsterMaxParam : DialogContext
{
	private string _monsterId = string.Empty;
	private AppData.MasterMonster _curMonster;
	/// <summary>
	/// Bound lists for the base-form skills, the two tabs and the awake skills; GetListSkill and
	/// CheckActiveSkillAwake clear and refill them on each show.
	/// </summary>
	public ObservableCollection<AppData.MasterSkill> SkillMonsterBase = new ObservableCollection<AppData.MasterSkill>();    
	public ObservableCollection<AppData.MasterSkill> SkillMonsterFirstTab = new ObservableCollection<AppData.MasterSkill>();
    public ObservableCollection<AppData.MasterSkill> SkillMonsterSecondTab = new ObservableCollection<AppData.MasterSkill>();
    public ObservableCollection<AppData.MasterSkill> SkillMonsterAwake = new ObservableCollection<AppData.MasterSkill>();
    private string _btnText = string.Empty;
	private bool _isShowSpecialBtn;
	private bool _isShowIcon;
    private bool _isShowTabSkill;
    private bool _isShowFirstTab;
    private bool _isShowSecondTab;
	private string _titleFirstTab = string.Empty;
	private string _titleSecondTab = string.Empty;

	public RectTransform ScrollBar;
	public RectTransform Mask;
	public RectTransform MainGroup;
	public Image IconMonster;
	public LayoutElement LayoutIcon;
	public ScrollRect StatusTab;
	public VerticalLayoutGroup ScrollView;
	private MonsterService monsterService = SF.Get<MonsterService>();

	/// <summary>
	/// Mode from args[1], 0 when absent. 0 gives a 490 icon and no special button. Any other value
	/// gives a 405 icon and the special button, labelled for gacha when 1 and for events otherwise.
	/// With 2, OnSwitchStateClick opens the material dialog instead of switching to gacha.
	/// </summary>
	private int CurState = 0;
	/// <summary>
	/// Set while a button action runs so repeated taps are ignored; PassParams, the material dialog
	/// closing or delayClick clear it.
	/// </summary>
	private bool IsBlock;

	public string MonsterId
	{
		get
		{
			return _monsterId;
		}
		set
		{
			_monsterId = value;
			NotifyProperty("MonsterId", value);
		}
	}

	public AppData.MasterMonster CurMonster
	{
		get
		{
			return _curMonster;
		}
		set
		{
			_curMonster = value;
			NotifyProperty("CurMonster", value);
		}
	}

	public string BtnText 
	{
		get
		{
			return _btnText;
		}
		set
		{
			_btnText = value;
			NotifyProperty("BtnText", value);
		}
	}

	public bool IsShowSpecialBtn
	{
		get
		{
			return _isShowSpecialBtn;
		}
		set
		{
			_isShowSpecialBtn = value;
			NotifyProperty("IsShowSpecialBtn", value);
		}
	}

	public bool IsShowIcon
	{
		get
		{
			return _isShowIcon;
		}
		set
		{
			_isShowIcon = value;
			NotifyProperty("IsShowIcon", value);
		}
	}

	public string TitleFirstTab
	{
		get
		{
			return _titleFirstTab;
		}
		set
		{
			_titleFirstTab = value;
			NotifyProperty ("TitleFirstTab", value);
		}
	}

	public string TitleSecondTab
	{
		get
		{
			return _titleSecondTab;
		}
		set
		{
		    _titleSecondTab = value;
			NotifyProperty ("TitleSecondTab", value);
		}
	}

	public bool IsShowTabSkill
	{
		get 
		{ 
			return _isShowTabSkill; 
		} 
		set
		{ 
			_isShowTabSkill = value;
			NotifyProperty ("IsShowTabSkill", value);
		}
	}
    public bool IsShowFirstTab
    {
		get 
		{ 
			return _isShowFirstTab; 
		} 
		set
		{ 
			_isShowFirstTab = value;
			NotifyProperty ("IsShowFirstTab", value);
		}
	}
    public bool IsShowSecondTab
    {
		get 
		{ 
			return _isShowSecondTab; 
		} 
		set
		{ 
			_isShowSecondTab = value;
			NotifyProperty ("IsShowSecondTab", value);
		}
	}


	public override void BeforeShow()
	{
		base.BeforeShow();
		// Reset on each show because the special-button layout below lowers it to -10.
		ScrollView.padding.bottom = 20;
		var masterMonster = monsterService.FindMasterMonsterById(MonsterId);
		if (masterMonster != null)
		{
			// Only rarity FIVE and SIX get the skill tab area; the scroll bar is 750 with the
			// special button and 840 without.
			if(masterMonster.RarityType == RarityTypeEnum.FIVE || masterMonster.RarityType == RarityTypeEnum.SIX)
			{
				if (IsShowSpecialBtn)
				{
					ScrollBar.sizeDelta = new Vector2(ScrollBar.sizeDelta.x, 750f);
				}
				else
				{
					ScrollBar.sizeDelta = new Vector2(ScrollBar.sizeDelta.x, 840f);
				}
				StatusTab.enabled = true;
				IsShowTabSkill = true;
				// A null growth list collapses the tab area the same way as for lower rarities.
				var arrayMonsterId = monsterService.GetMonsterIdsGrowth(masterMonster.Id);
				if (arrayMonsterId != null) 
				{
					GetListSkill (masterMonster, arrayMonsterId);
				}
				else
				{
					IsShowFirstTab = false;
					IsShowSecondTab = false;
					IsShowTabSkill = false;
					ScrollBar.sizeDelta = new Vector2(ScrollBar.sizeDelta.x, 0f);
					MainGroup.sizeDelta = new Vector2(MainGroup.sizeDelta.x, 975f);
					StatusTab.enabled = false;
				}
			}
			else
			{
				IsShowFirstTab = false;
				IsShowSecondTab = false;
				IsShowTabSkill = false;
				ScrollBar.sizeDelta = new Vector2(ScrollBar.sizeDelta.x, 0f);
				MainGroup.sizeDelta = new Vector2(MainGroup.sizeDelta.x, 975f);
				StatusTab.enabled = false;
			}

			// This runs after the branch above and overrides its MainGroup height: 995 with the
			// special button; without it, rarity FIVE/SIX gets 1012 and others keep 975.
			if (IsShowSpecialBtn)
			{
			    Mask.sizeDelta = new Vector2(Mask.sizeDelta.x, 760f);
			    MainGroup.sizeDelta = new Vector2(MainGroup.sizeDelta.x, 995f);
				ScrollView.padding.bottom = -10;
            } 
			else 
			{
                Mask.sizeDelta = new Vector2(Mask.sizeDelta.x, 870f);
				if(masterMonster.RarityType == RarityTypeEnum.FIVE || masterMonster.RarityType == RarityTypeEnum.SIX)
				{
					MainGroup.sizeDelta = new Vector2(MainGroup.sizeDelta.x, 1012f);
				}
            }
			CurMonster = masterMonster;
			CheckActiveSkillAwake (masterMonster);
		} 
		else 
		{
		    // An unknown id closes the dialog at once with result 0.
		    DialogCallBack(0);
		}
	}

	/// <summary>
	/// Index 0 is the base form and indexes 1 and 2 are the other two forms; index 2 is read
	/// unconditionally, so the array needs at least three entries. Index 1's skills always go to
	/// the tab with the evolution title and index 2's to the fusion-titled tab. Example: ids {A, B,
	/// C} with B shown gives isTab1Evo true, so the first tab is evolution with B's skills and the
	/// second is fusion with C's; with C shown the tabs swap.
	/// </summary>
	public void GetListSkill(AppData.MasterMonster masterMonster, string[] listMonsterId)
	{
		bool isTab1Evo = listMonsterId[2] != masterMonster.Id;
		if (isTab1Evo) 
		{
			TitleFirstTab = GameDefine.TITLE_EVOLUTION_MONSTER;
			TitleSecondTab = GameDefine.TITLE_FUSION_MONSTER;
		} 
		else 
		{
			TitleFirstTab = GameDefine.TITLE_FUSION_MONSTER;
			TitleSecondTab = GameDefine.TITLE_EVOLUTION_MONSTER;
		}
		SkillMonsterBase.Clear ();
		SkillMonsterFirstTab.Clear ();
        SkillMonsterSecondTab.Clear ();
        for (int i = 0; i < listMonsterId.Length; i++) 
		{
			// An empty id hides its section. A non-empty id shows it even if the lookup finds no
			// monster, which leaves that list empty.
			if (!string.IsNullOrEmpty (listMonsterId [i])) 
			{
				if (i == 0)
				{
					IsShowTabSkill = true;
				} 
				else if (i == 1) 
				{
					IsShowFirstTab = true;
				} 
				else 
				{
					IsShowSecondTab = true;
				}
				var monster = monsterService.FindMasterMonsterById (listMonsterId [i]);
				if (monster != null) 
				{
					foreach (var mySkill in monster.ListMasterSkill) 
					{
                        if (i == 0)
						{
							SkillMonsterBase.Add (mySkill);
						} 
						else if (i == 1) 
						{
							if (isTab1Evo)
							{
								SkillMonsterFirstTab.Add (mySkill);
							} 
							else 
							{
								SkillMonsterSecondTab.Add (mySkill);
							}
						} 
						else  
						{
							if (isTab1Evo) 
							{
								SkillMonsterSecondTab.Add(mySkill);
							} 
							else 
							{
								SkillMonsterFirstTab.Add(mySkill);
							}
						}
					}
				}
			} 
			else 
			{
				if (i == 0) 
				{
					IsShowTabSkill = false;
				} 
				else if (i == 1) 
				{
					IsShowFirstTab = false;
				} 
				else 
				{
					IsShowSecondTab = false;
				}
			}
		}
	}

	/// <summary>
	/// args[0] is the monster id, optional args[1] the mode (int text) and args[2] the icon flag
	/// (bool text). Each open scrolls the status area to the top and releases the tap block.
	/// </summary>
	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		IsShowIcon = false;
		MonsterId = args [0].ToString();
		IsBlock = false;
		StatusTab.enabled = true;
		StatusTab.verticalNormalizedPosition = 1f;
		if (args.Length > 1) {
			CurState = int.Parse(args [1].ToString());
			if (CurState == 0) 
			{
				LayoutIcon.preferredHeight = 490;
				LayoutIcon.preferredWidth = 490;
				IsShowSpecialBtn = false;
			} 
			else 
			{
				IsShowSpecialBtn = true;
				LayoutIcon.preferredHeight = 405;
				LayoutIcon.preferredWidth = 405;
			}
			if (CurState == 1) 
			{
				BtnText = GameDefine.TEXT_BTN_GACHA;
			} 
			else 
			{
				BtnText = GameDefine.TEXT_BTN_PLAY_EVENT;
			}
			if (args.Length > 2)
			{
				IsShowIcon = bool.Parse (args [2].ToString ());
			}
		} 
		else 
		{
			LayoutIcon.preferredHeight = 490;
			LayoutIcon.preferredWidth = 490;
			IsShowSpecialBtn = false;
		}
	}

	/// <summary>
	/// Mode 2 opens the material detail dialog with (true, CurMonster) and keeps taps blocked until
	/// that dialog closes or 0.5 s pass. Any other mode switches to the gacha scene and closes with
	/// result 0.
	/// </summary>
	public void OnSwitchStateClick()
	{
		if (!IsBlock) {
			IsBlock = true;
			if (CurState == 2) {
				SceneManager.Instance.ShowDialogWithoutHandle (
					ContextEnum.DIALOG_MATERIAL_DETAIL,
					CreateCallBacks (
						OnCloseDialogMaterial
					), 
					new object[] {
						true,
						CurMonster
					}
				);
				StartCoroutine ("delayClick");
			} else {
				SceneManager.Instance.SwitchState (ContextEnum.SCENE_GACHA);
				DialogCallBack (0);
			}
		}
	}

	public void OnCloseDialogMaterial(params object[] args)
	{
		IsBlock = false;
		// The coroutine is started and stopped by name, so this string must match the delayClick
		// method.
		StopCoroutine ("delayClick");
	}

	public void OnCloseDialog()
	{
		DialogCallBack (0);
	}

	public override void AfterHide()
	{
		base.AfterHide ();
		IconMonster.sprite = null;
	}

	public GameObject TabActiveSkillAwake;
	IEnumerator delayClick() 
	{
		yield return new WaitForSeconds(0.5f);
		IsBlock = false;
	}

    /// <summary>
    /// Sorts the family's active skills by Level ascending, resolves each SkillId to a MasterSkill
    /// and skips ids that have no record. The awake tab shows only when at least one skill
    /// resolved. MasterMonsterFamily must be set.
    /// </summary>
    public void CheckActiveSkillAwake(AppData.MasterMonster masterMonster)
    {
        SkillMonsterAwake.Clear();
        List<AppData.MasterMonster.ActiveSkill> ActiveSkillList = masterMonster.MasterMonsterFamily.ActiveSkillList;
        if (ActiveSkillList != null && ActiveSkillList.Count > 0)
        {
            ActiveSkillList = ActiveSkillList.OrderBy(ms => ms.Level).ToList();
                for (var i = 0; i < ActiveSkillList.Count; i++)
            {
                AppData.MasterSkill masterSkill = CRUDFactory.GetCRUDByModel<AppData.MasterSkill>().FindById(ActiveSkillList[i].SkillId);
                if (masterSkill != null)
                {
                    SkillMonsterAwake.Add(masterSkill);
                }
            }
        }
        TabActiveSkillAwake.SetActive((SkillMonsterAwake != null && SkillMonsterAwake.Count > 0));
    }
}
