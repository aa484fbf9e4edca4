/*
 * Runs a tutorial version of the arena training (gachi) scene by overriding the base scene view
 * model. BeforeShow shows an info dialog whose callback, closePopup, turns on the tutorial flag
 * and decides from a config flag whether the footer can be touched. ShowTransition hides the
 * header, main menu, header clone and panel, fades a black overlay out, then restores them and
 * unmutes sound. IsShowTutorial and IsCantouchFooter report each change through NotifyProperty.
 * AfterHide lifts the footer block that closePopup may have set. Several base checks (help,
 * penalties, point rewards, first-join and play-off popups) are overridden with empty bodies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AppData;
using UnityEngine.UI;
using static CommonObj;

public class SceneGachiTraningTutorialAViewModel : SceneGachiViewModel
{
    public GameObject redArrow;
    public GameObject panel;
    public Image Black;
    public GameObject topHeaderClone;
    private bool _isShowTutorial = false;

    private bool _isCantouchFooter = false;

    /// <summary>
    /// Toggled as a group by SetActiveTotalDame: hidden in BeforeShow and shown again in AfterShow.
    /// </summary>
    public GameObject[] TotalDame;

    public SceneGachiTraningTutorialAViewModel()
    {
    }

    public bool IsShowTutorial
    {
        get { return _isShowTutorial; }
        set
        {
            _isShowTutorial = value;
            NotifyProperty("IsShowTutorial", _isShowTutorial);
        }
    }

    protected override bool IsHaveEvent()
    {
        return true;
    }

    protected override bool IsBackToBattleAndNoEvent()
    {
        return false;
    }
    public override bool IsCache
    {
        get
        {
            return false;
        }
    }


    /// <summary>
    /// Once isSwitchState is set (OnSelectAutoJoin sets it), page changes are ignored, so the
    /// selected team cannot change while the scene is switching.
    /// </summary>
    public override void OnPageChange(int pageChange)
    {
        if (!this.isSwitchState)
        {
            int currentTeam = scrControl.CurrentTeam;
            this.Team = currentTeam;
            // CurrentTeam is 1-based: team 1 reads listUserTeam[0].
            this.CurTeam = ((LoopScrollViewGachiTraining)scrControl).listUserTeam[currentTeam - 1];
            this.SetTotalIndex(CurTeam);
        }
    }

    public override void AfterLoad()
    {
        // Unity's overloaded equality makes a destroyed object compare equal to null, so this
        // stops work on a view model that is already destroyed.
        if (this == null)
        {
            return;
        }

        base.AfterLoad();
        RectTransform.anchoredPosition = new Vector2(0, 0);
    }

    public bool IsCantouchFooter
    {
        get { return _isCantouchFooter; }
        set 
        { 
            _isCantouchFooter = value;
            NotifyProperty("IsCantouchFooter", _isCantouchFooter);
        }
    }

    /// <summary>
    /// Makes the canvas group visible at once, then waits to the end of the frame before forcing
    /// the canvas to its own sorting order of 0.
    /// </summary>
    protected override IEnumerator FixSceneContext()
    {
        canvasGroup.alpha = 1;
        yield return new WaitForEndOfFrame();
        canvas.overrideSorting = true;
        canvas.sortingOrder = 0;
    }

    protected override IEnumerator ShowTransition()
    {

        canvasGroup.alpha = 1;
        this.isTransitionCompleted = false;

        Logger.Log("ShowTransition LeanTween begin");

        var curposition = ShowAnchorPosition();
        _rectTransform.anchoredPosition = curposition;

        // This list is filled but not passed to any call below.
        List<ContextEnum> muduleHides = new List<ContextEnum>();
        muduleHides.Add(ContextEnum.MODULE_HEADER);
        muduleHides.Add(ContextEnum.MODULE_FOOTER);

        SceneManager.Instance.HeaderViewModel.gameObject.SetActive(false);
        SceneManager.Instance.MainMenuViewModel.gameObject.SetActive(false);
        topHeaderClone.SetActive(false);
        panel.SetActive(false);

        // The tween starts after a 1 second delay and runs 1.5 seconds with easeOutQuad. Black's
        // alpha follows val from 1 to 0, so the overlay goes from opaque to clear about 2.5
        // seconds after the call.
        LeanTween.value(gameObject, 1, 0, 1.5f)
        .setOnUpdate((float val) =>
        {
            Black.color = new Color(0f, 0f, 0f, val);
        })
        .setOnComplete((obj) =>
        {
            // This undoes playBGM, which muted the sound and played the first-appear effect.
            SoundManager._Instance.PlayBgmGachi();
            SoundManager._Instance.UnMute();
            panel.SetActive(true);
            SceneManager.Instance.HeaderViewModel.gameObject.SetActive(true);
            SceneManager.Instance.MainMenuViewModel.gameObject.SetActive(true);
            topHeaderClone.SetActive(true);
            ShowTransitionCallBack();
        })
        .setEase(LeanTweenType.easeOutQuad)
        .setDelay(1);

        Logger.Log("ShowTransition LeanTween end");

        // Polls once per frame until isTransitionCompleted is true. This class only sets the flag
        // to false.
        while (!this.isTransitionCompleted)
        {
            yield return null;
        }
        Logger.Log("ShowTransition end");
    }

    /// <summary>
    /// Stops passing items to the base method once CurrentRewardList has five or more entries.
    /// </summary>
    protected override void CreateRewarArenaPointItem(ItemNum item, int index)
    {
        if (CurrentRewardList.Count >= 5)
        {
            return;
        }
        base.CreateRewarArenaPointItem(item, index);
    }

    protected override IEnumerator CreateListArenaPointReward()
    {
        var masterSeason = arenaService.GetFirstSeason();
        var rewardId =  masterSeason.PointRewardId;
        // The reward list is fetched with the fixed key "1", not with rewardId.
        lstReward = this.arenaService.GetListRewardArenaPoint("1");

        IsShowPointRemain = false;
        if (lstReward.Count > 0)
        {
            HaveReward = true;
            for (int i = 0; i < lstReward.Count; i++)
            {
                // Yields one frame before each item, so ten rewards take at least ten frames to
                // build.
                yield return null;
                this.CreateRewarArenaPointItem(lstReward[i], i);
            }
        }
        else
        {
            HaveReward = false;
        }
        // Runs whether or not any reward was found.
        base.StartCoroutine(DelaySetPos());
    }

    public override void OnSelectAutoJoin(bool isInSearch = false)
    {
        if (isInSearch) return;
        // Set before validation, so OnPageChange ignores pages from here on even if the team turns
        // out to be invalid.
        this.isSwitchState = true;
        UserTeam userTeamSelected = ((LoopScrollViewGachiTraining)scrControl).listUserTeam[scrControl.CurrentTeam - 1];
        ServiceResult resultTeam = this.teamService.IsValidTeam(userTeamSelected, true);
        if (resultTeam.result == BusinessResult.SUCCESS)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_ARENA_TRAINING_AUTO_JOIN, userTeamSelected);
        }
        else
        {
            bool containRentMonster = false;
            bool containEmptySlot = false;

            if (userTeamSelected != null)
            {
                // containRentMonster becomes true if any filled slot holds a monster whose rental
                // status is not NONE. containEmptySlot becomes true if any slot is null.
                foreach (AppData.UserMonster monster in userTeamSelected.UserMonsterList)
                {
                    if (monster != null && monster.RentalStatusType != RentalStatusTypeEnum.NONE)
                    {
                        containRentMonster = true;
                    }
                    else if (monster == null)
                    {
                        containEmptySlot = true;
                    }
                }
            }

            // The rental-specific message appears only for a team with a rental monster and no
            // empty slot. A team with one rental and one empty slot, or a null team, gets the
            // generic message.
            if (!containRentMonster || containEmptySlot)
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_ARENA, DialogContext.CreateCallBacks(OnEditTeam), GameDefine.INVALID_TEAM_TITLE, GameDefine.INVALID_TEAM_MSG, GameDefine.BTN_OK_TEAM_INVALID, GameDefine.BTN_CANCEL_TEAM_INVALID);
            }
            else
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_ARENA, DialogContext.CreateCallBacks(OnEditTeam), GameDefine.INVALID_TEAM_GOT_RENTAL_TITLE, GameDefine.INVALID_TEAM_GOT_RENTAL_MSG, GameDefine.BTN_OK_TEAM_INVALID, GameDefine.BTN_CANCEL_TEAM_INVALID);
            }
        }
    }

    /// <summary>
    /// Callback for the dialog opened in BeforeShow. If the config is missing or its G901_0104_01
    /// flag is false, every footer is blocked and the first footer button gets
    /// resetActiveText(true).
    /// </summary>
    public void closePopup(params object[] args)
    {
        IsShowTutorial = true;

        var tutorialConfig = SF.Get<MasterAppSettingService>().GetConfig<TrainingArenaConfig>();
        if (tutorialConfig != null && tutorialConfig.G901_0104_01)
        {
            IsCantouchFooter = true;
        }
        else
        {
            SceneManager.Instance.BlockAllFooter(true);
            SceneManager.Instance.MainMenuViewModel.FooterButtons[0].resetActiveText(true);
            IsCantouchFooter = false;
        }
    }

    /// <summary>
    /// These empty overrides do not call base, so this scene runs none of the base behaviour for
    /// help, penalties, point rewards, popups, title text, play-off rewards or the last-day check.
    /// </summary>
    public override void OnHelpBtnClick()
    {

    }

    public override void CheckPenalty()
    {
    }

    protected override void CheckRealTimePenalty()
    {
    }

    public override void CheckPointReward()
    {

    }

    /// <summary>
    /// Clears the tutorial flag and the footer block every time, whichever branch closePopup took.
    /// </summary>
    public override void AfterHide()
    {
        base.AfterHide();
        IsShowTutorial = false;
        SceneManager.Instance.BlockAllFooter(false);
        SceneManager.Instance.MainMenuViewModel.FooterButtons[0].resetActiveText(false);
    }

    public override void BeforeShow()
    {
        // isInit is cleared before base.BeforeShow runs. The footer stays untouchable until the
        // info dialog is closed.
        this.isInit = false;
        base.BeforeShow();
        SetActiveTotalDame(false);
        IsCantouchFooter = false;
        SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_ARENA_TRAINING_INFO, DialogContext.CreateCallBacks(closePopup), GameDefine.ARENA_TRANING_POPUP_TITLE, GameDefine.ARENA_TRANING_M21, GameDefine.ARENA_TRANING_POPUP_1_IMAGE);
    }

    public override void AfterShow()
    {
        base.AfterShow();
        SetActiveTotalDame(true);
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
        // Stops the first-appear effect that playBGM started, in case it is still playing when the
        // scene hides.
        SoundManager._Instance.StopSFX(SoundTypeEnum.ARENA_TRAINING_FIRST_APPEAR);
    }

    public override void playBGM()
    {
        SoundManager._Instance.Mute();
        SoundManager._Instance.PlaySFX(SoundTypeEnum.ARENA_TRAINING_FIRST_APPEAR);
    }

    public override void checkAndClickHelp()
    {

    }

    public override void checkShowPopupFirstJoin()
    {

    }

    public override void checkShowPopupPlayOffResult()
    {

    }

    public override void changeTitleText(bool showAfterBg = false)
    {

    }

    protected override void CreateRewarArenaPointItemPlayOff(ItemNum item, int index, List<UserGift> listReward, int stateReward, bool showFull = false)
    {

    }

    public override void checkLastDay(params object[] args)
    {

    }

    /// <summary>
    /// Does nothing when TotalDame is null or empty.
    /// </summary>
    public void SetActiveTotalDame(bool isActive)
    {
        if(TotalDame!=null && TotalDame.Length > 0)
        {
            for(int i =0; i < TotalDame.Length;i++)
            {
                TotalDame[i].SetActive(isActive);
            }
        }
    }
}
