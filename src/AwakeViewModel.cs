/*
 * Runs the scene that lists monsters eligible for awakening, reusing the MonsterBoxViewModel found
 * behind it in the scene stack instead of owning a list. BeforeShow loads the last-seen timestamps
 * and lights the per-type "new" badges, then InitMonsterList waits for the box to finish
 * initializing, configures it, applies the awake filters and subscribes the click and sort
 * handlers. The two tabs switch between RARE_GACHA and OTHER by reloading the box, with a lock
 * that blocks further taps until the reload ends. Choosing a monster opens the awake action scene
 * with the current type, and AfterHide resets the shared box flags and saves any timestamp that
 * moved while shown.
 */
using System.Collections;
using System.Collections.Generic;
using AppData;
using UnityEngine;

public  class AwakeViewModel: SceneContext {

    public MonsterBoxViewModel _mainController;
    /// <summary>
    /// Resolved once through SceneManager, looking up the monster box context at the BACK position,
    /// and cached in _mainController for later calls.
    /// </summary>
    public MonsterBoxViewModel MainController
    {
        get
        {
            if (_mainController == null)
                _mainController = (MonsterBoxViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_MONSTER_BOX, this, RefContextPositon.BACK);
            return _mainController;
        }
    }
    public RectTransform Frame;
	private AwakeType _awakeType;
	public AwakeType AwakeType{
		get{
		return	_awakeType;
		}
		// Setting the type also moves Frame to x = -154 for RARE_GACHA or 154 otherwise, so Frame
		// must be assigned before the first set in BeforeLoad.
		set{
			_awakeType = value;
			Frame.anchoredPosition = new Vector2(this.AwakeType == AwakeType.RARE_GACHA ? -154 : 154, 0);
		}
	}

    public GameObject NewAwakeMonsterRare;
    public GameObject NewAwakeMonsterOther;
    /// <summary>
    /// timeShow* keep the values read at show time, while timeCurrentShow* are moved to now
    /// whenever that tab's list is displayed; AfterHide compares the pairs to decide what to save.
    /// </summary>
    long timeShowRare;
    long timeShowOther;
    long timeCurrentShowRare;
    long timeCurrentShowOther;
    bool isReloadMonsterBox;
    public GameObject LockTabAwakeGO;

    public override void BeforeLoad()
    {
        base.BeforeLoad();
        AwakeType = AwakeType.RARE_GACHA;
        backTo = ContextEnum.SCENE_MONSTER_MENU;
        OnBtnHelpClick += OnClickHelpButton;
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Any non-empty argument list resets the tab to RARE_GACHA; the argument values themselves
        // are not read.
        if (args != null && args.Length > 0)
        {
            AwakeType = AwakeType.RARE_GACHA;
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        timeCurrentShowRare = timeShowRare = SF.Get<UserPreferenceService>().GetLong(GameDefine.NEW_MONSTER_AWAKE_RARE, 0);
        timeCurrentShowOther = timeShowOther = SF.Get<UserPreferenceService>().GetLong(GameDefine.NEW_MONSTER_AWAKE_OTHER, 0);
		NewAwakeMonsterRare.SetActive (SF.Get<AwakeService>().CheckNewAwakeMonsterByType(AwakeType.RARE_GACHA));
		NewAwakeMonsterOther.SetActive (SF.Get<AwakeService>().CheckNewAwakeMonsterByType(AwakeType.OTHER));
        // Tabs start unlocked on every show, clearing any lock left from an earlier reload.
        LockTabAwake(false);
        StartCoroutine(InitMonsterList());
        CommonLogicManager.Instance.IsBackToAwakeInResult = false;
    }

    public override void AfterShow()
    {
        base.AfterShow();
        if (!SF.Get<UserPreferenceService>().GetBool(GameDefine.HELP_BOX_SELECT_MONSTER_AWAKE, false))
            OnClickHelpButton();
        
    }

    public IEnumerator InitMonsterList()
    {

        // Polls once per frame until the shared box reports isInit, so every access to it below
        // runs only after initialization.
        while(!(MainController.isInit))
        {
            yield return null;
        }
        MainController.CurPosListMonster = Vector2.zero;
        MainController.scrollBar.value = 1f;
        CheckNoneBoxMessage();
        MainController.isAwake = true;
        MainController.Show();
        MainController.isSmallBox = false;
        MainController.Init(true);

        // Filters are applied and limitSelect set to 1 before the handlers are subscribed, so one
        // monster at a time can be picked.
        FilterAwakeMonster();
        MainController.limitSelect = 1;
        MainController.OnClickAction += OnSelectMonster;
        MainController.OnClickSortAction += SortDone;
        MainController.OnClickDisableMonster += OnSelectMonsterDisable;

    }

    public override void BeforeHide()
    {
        base.BeforeHide();
        MainController.Hide();
    }

    public override void AfterHide()
    {
        base.AfterHide();
        MainController.TitleNoneBox = GameDefine.NONE_MONSTER_BOX;
		MainController.isAwake = false;
        MainController.isSmallBox = false;
        MainController.ShowNewInAwakeMonster(false);
        // The two possible preference writes are grouped between Begin and Commit, and each is
        // made only when its timestamp changed since BeforeShow.
        StorageHelper.Begin(true);
        if (timeShowRare != timeCurrentShowRare)
            SF.Get<AwakeService>().UpdateTimeShow(timeCurrentShowRare, AwakeType.RARE_GACHA);
        if (timeShowOther != timeCurrentShowOther)
            SF.Get<AwakeService>().UpdateTimeShow(timeCurrentShowOther, AwakeType.OTHER);
        StorageHelper.Commit(true);
        NewAwakeMonsterRare.SetActive(false);
        NewAwakeMonsterOther.SetActive(false);
    }

    public void OnClickTabAwake(int awakeType)
    {
		// Taps on the tab already shown, or during a reload, are ignored; any value other than
		// RARE_GACHA maps to OTHER.
		if ((int)AwakeType == awakeType || isReloadMonsterBox)
            return;
        LockTabAwake(true);
		AwakeType = awakeType == (int)AwakeType.RARE_GACHA? AwakeType.RARE_GACHA: AwakeType.OTHER;
        StartCoroutine(ReloadMonsterBox());
    }

    /// <summary>
    /// Hides the box, waits 0.25 s, shows it and refilters, then waits another 0.25 s, so the tabs
    /// stay locked for about half a second.
    /// </summary>
    IEnumerator ReloadMonsterBox()
    {
        MainController.Hide();
        yield return new WaitForSeconds(0.25f);
        MainController.Show();
        FilterAwakeMonster();
        yield return new WaitForSeconds(0.25f);
        LockTabAwake(false);
    }

    public void FilterAwakeMonster()
    {
        // Monsters whose family awake type differs from the current tab, or that are RENTAL, are
        // removed; any other non-NONE rental status or max awake leaves the monster visible but
        // disabled.
        MainController.RemoveMonsterFilter(monsterIcon => (monsterIcon.UserMonster.MasterMonster.MasterMonsterFamily.AwakeType != AwakeType || monsterIcon.UserMonster.RentalStatusType == RentalStatusTypeEnum.RENTAL));
        MainController.AddDisableFilter(monsterIcon => (monsterIcon.UserMonster.RentalStatusType != RentalStatusTypeEnum.NONE || monsterIcon.UserMonster.IsMaxAwake()));
        MainController.ShowNewInAwakeMonster(true);
        // Marks the tab now on screen as seen at the current time; AfterHide persists it.
        if(AwakeType == AwakeType.RARE_GACHA)
            timeCurrentShowRare = TimeHelper.CurrentTimeStamp();
        else if (AwakeType == AwakeType.OTHER)
            timeCurrentShowOther = TimeHelper.CurrentTimeStamp();
    }

    public void LockTabAwake(bool isLock)
    {
        isReloadMonsterBox = isLock;
        LockTabAwakeGO.SetActive(isLock);
    }

    public void OnSelectMonster(MonsterIconController monsterIcon)
    {
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_AWAKE_ACTION, monsterIcon.UserMonster, AwakeType);
    }

    public void OnSelectMonsterDisable(MonsterIconController userMonsterIcon)
    {
        // Only max-awake monsters get a message; tapping a monster disabled for its rental status
        // does nothing.
        if (userMonsterIcon.UserMonster.IsMaxAwake())
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.MAX_AWAKE_MESSAGE);
    }

    public void SortDone()
    {
        CheckNoneBoxMessage();
        StartCoroutine(ReloadMonsterBox());
    }

   public void CheckNoneBoxMessage()
    {
        // The awake-specific empty message is used unless the box reports IsBlinkSort, in which
        // case the general one is shown.
        if (!MainController.IsBlinkSort)
        {
            MainController.TitleNoneBox = GameDefine.NONE_MONSTER_BOX_AWAKE;
        }
        else
            MainController.TitleNoneBox = GameDefine.NONE_MONSTER_BOX;
    }

    public void OnClickHelpButton()
    {
        // The help page URL combines the server address, the help page id for this screen and the
        // common web parameters.
        string url = string.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, GameDefine.HELP_SELECT_MONSTER_AWAKE, SettingHelper.WebParam());
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpSelectMonsterAwake, url);
    }
    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.HOME;
        }
    }
    public override bool IsReadyShow
    {
        get
        {
            // Not ready until the shared box exists and has finished initializing.
            return MainController != null && MainController.isInit;
        }
    }
}
