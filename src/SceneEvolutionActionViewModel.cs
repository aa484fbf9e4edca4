/*
 * View model for the screen that evolves or fuses one monster. PassParams reloads the monster from
 * MonsterService, picks normal or transform status, and lets CheckActionType decide which of the
 * two panels to show and fill the target monsters and readiness flags from EvolutionService. When
 * both panels show, the scroll view is double width and drags or switch taps tween between the
 * halves while updating the title and isLeft. Tapping a ready action opens a confirm dialog whose
 * callback processes it, switches to the animation scene and refreshes other loaded screens. While
 * mission 12 is in progress, scrolling, help, the back button and the footer are locked.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using AppData;
using FacebookMessage;
using UnityEngine.UI;

using BriteLix;

public class SceneEvolutionActionViewModel : SceneContext
{
    [SerializeField] private UserMonster _curMonster;
    [SerializeField] private UserMonster _evoMonster;
    [SerializeField] private UserMonster _fusionMonster;
    /// <summary>
    /// Set from whether the evolution target is already in the user's collection.
    /// </summary>
    [SerializeField] private bool _blackEvoIcon;
    [SerializeField] private bool _blackFusionIcon;
    /// <summary>
    /// Starts true and is set back to true on every PassParams; CheckActionType clears it when only
    /// one panel is shown.
    /// </summary>
    [SerializeField] private bool _showSwitchBtn = true;
    /// <summary>
    /// Replaced on each fusion check with the material list returned by EvolutionService, whether
    /// or not the check succeeded.
    /// </summary>
    public List<UserMonster> ListFusionMonsters = new List<UserMonster>();
	public GameObject ScrollView;
	public ScrollRect scrollRectManager;
    /// <summary>
    /// True when the monster has a normal evolution or fusion receive; false makes every check and
    /// process call use the transform variants.
    /// </summary>
    public bool isNormalStatus;
    /// <summary>
    /// Set only by CheckInMission12, at the start of each PassParams.
    /// </summary>
    public bool isInNewMission12;
    /// <summary>
    /// Shown in push-mission states so that it mirrors ShowSwitchBtn; hidden otherwise by
    /// CheckBlockAfterShow.
    /// </summary>
    public GameObject BlockBtnFusion;
    
    public GameObject RedArrow;
    public Animator ArrowAnimator;

    /// <summary>
    /// Which panels are visible; when both are true the scroll view spans two panels.
    /// </summary>
    [SerializeField]
    private bool _evoPanel;
    [SerializeField]
    private bool _fusionPanel;
    [SerializeField]
    private bool _evoBlack;
    /// <summary>
    /// _evoBlack and _fusionBlack hold whether the last condition check succeeded; the click
    /// handlers use them to choose between the confirm dialog and an error popup.
    /// </summary>
    [SerializeField]
    private bool _fusionBlack;

    public UserMonster CurMonster 
	{ 
		get{ 
            return _curMonster; 
		}
		// Besides notifying the binding, the setter copies the monster's two item icons into
		// IconItem1 and IconItem2, or clears both to empty when the monster is null.
		set{ 
            _curMonster = value; 
			NotifyProperty("CurMonster", value);
			if(_curMonster != null)
			{
                IconItem1 = _curMonster.ItemIcon;
				IconItem2 = _curMonster.ItemIcon2;	
			}
			else
			{
				IconItem1 = string.Empty;
				IconItem2 = string.Empty;					
			}
		}
	}

    public UserMonster EvoMonster 
    { 
        get{ 
            return _evoMonster;
        }
        set{ 
            _evoMonster = value; 
            NotifyProperty("EvoMonster", value);  
        }
    }

    public UserMonster FusionMonster 
    { 
        get{ 
            return _fusionMonster; 
        }
        set{ 
            _fusionMonster = value; 
            NotifyProperty("FusionMonster", value);
        }
    }

    public bool BlackEvoIcon 
    { 
        get{ 
            return _blackEvoIcon; 
        }
        set
        { 
            _blackEvoIcon = value; 
            NotifyProperty("BlackEvoIcon", value);
        }
    }

    public bool BlackFusionIcon 
    { 
        get{ 
            return _blackFusionIcon; 
        }
        set{ 
            _blackFusionIcon = value; 
            NotifyProperty("BlackFusionIcon", value);
        }
    }

    public bool ShowSwitchBtn 
    { 
        get{ 
            return _showSwitchBtn; 
        }
        set{ 
            _showSwitchBtn = value; 
            NotifyProperty("ShowSwitchBtn", value);
        }
    }

    public bool EvoPanel
    {
        get
        {
            return _evoPanel;
        }
        set
        {
            _evoPanel = value;
            NotifyProperty("EvoPanel", value);
        }
    }

    public bool FusionPanel
    {
        get
        {
            return _fusionPanel;
        }
        set
        {
            _fusionPanel = value;
            NotifyProperty("FusionPanel", value);
        }
    }

    public bool EvoBlack
    {
        get
        {
            return _evoBlack;
        }
        set
        {
            _evoBlack = value;
            NotifyProperty("EvoBlack", value);
        }
    }

    public bool FusionBlack
    {
        get
        {
            return _fusionBlack;
        }
        set
        {
            _fusionBlack = value;
            NotifyProperty("FusionBlack", value);
        }
    }

	//Declare Data Service
    EvolutionService evolutionService = SF.Get<EvolutionService>();
    MissionService missionService = SF.Get<MissionService>();
    UserMonsterCollectionService collectionService = SF.Get<UserMonsterCollectionService>();
    MonsterService monsterService = SF.Get<MonsterService>();
	/// <summary>
	/// True while the evolution half is in view; the drag and switch handlers flip it, and
	/// OnClickBack passes it on.
	/// </summary>
	bool isLeft = true;

	/// <summary>
	/// Fixed at 1280 in BeforeLoad; half of it (640) is the width of one panel and the distance
	/// between the two scroll stops.
	/// </summary>
	float Width;
	/// <summary>
	/// Local position of the scroll view taken right after it is reset; it is the left stop, and
	/// scrollPos.x - Width/2 is the right stop.
	/// </summary>
	Vector2 scrollPos;
	/// <summary>
	/// Error messages from the last failed checks, passed to ShowPopupDetails when the matching
	/// button is tapped; both are cleared in PassParams.
	/// </summary>
	string ErrorEvoStr = string.Empty;
	string ErrorFusionStr = string.Empty;

   
    public override void BeforeLoad ()
    {
        // The back handler is added here, once per load, while the help handler is added again on
        // each PassParams.
        base.BeforeLoad();
        Width = 1280f;
        scrollPos = ScrollView.GetComponent<RectTransform>().localPosition;
        this.OnBtnBackClick += OnClickBack;
        ArrowAnimator.enabled = false;
    }

    public void OnClickBack()
    {
        // Returns to the previous state when it was the evolution scene; otherwise it opens that
        // scene fresh, passing true when the fusion side was in view.
        SceneState lastState = SceneManager.Instance.GetLastState();
        if (lastState != null && lastState.ContextEnum == ContextEnum.SCENE_EVOLUTION)
        {
            SceneManager.Instance.SwitchBackState();
        }
        else
        {
            if(isLeft)
            {
               SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVOLUTION);
            }
            else
            {
                 SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVOLUTION,true);
            } 
        }
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MONSTER;
        }
    }

    public override void PassParams (params object[] args)
    {
        base.PassParams (args);       

        // Must run first, because CheckScrollStatus and the later show hooks read
        // isInNewMission12.
        CheckInMission12();
        // This handler is removed before being added on every PassParams call, so showing the
        // screen again keeps a single one.
        this.OnBtnHelpClick -= OnClickHelpEvolFusion;
        this.OnBtnHelpClick += OnClickHelpEvolFusion;
        FusionMonster = null;
        EvoMonster = null;
        ShowSwitchBtn = true;
        FusionPanel = false;
        EvoPanel = false;
        ErrorEvoStr = string.Empty;
        ErrorFusionStr = string.Empty;
        CurMonster = args[0] as UserMonster;
        // The passed monster is only used for its Id; every later check reads the current record
        // from MonsterService.
        CurMonster = monsterService.FindById(CurMonster.Id);

        //Check Normal Status = true : Monster is Normal Else Trans Status
        if(CurMonster.MonsterEvoReceive != null || CurMonster.MonsterFusionReceive != null)
        {
            isNormalStatus = true;
        }
        else
        {
            isNormalStatus = false;
        }

        // This default title may be replaced by CheckActionType when only fusion is available, and
        // by the FusionOnly argument below.
        SetTitle(GameDefine.EVOLUTION_BOX_NAME);
        CheckActionType();
        CheckScrollStatus();
        // The position is zeroed before scrollPos is captured, so the tween stops are measured
        // from the reset position and not from where the user last left the view.
        ScrollView.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        scrollPos = ScrollView.GetComponent<RectTransform>().localPosition;

        if(args.Length>1)
        {
            // The optional second argument is compared by its string form; a horizontal normalized
            // position of 1 scrolls to the right end, where the fusion panel is.
            if(args[1].ToString() == EvolutionViewModel.EvoBoxType.FusionOnly.ToString())
            {
                scrollRectManager.horizontalNormalizedPosition = 1f;
                SetTitle(GameDefine.FUSION_BOX_NAME);
            }
        }
    }

    public override void BeforeShow ()
    {
        base.BeforeShow ();
        // Runs on every show, so scrollbars left moved from an earlier visit start at value 1
        // again.
        ResetScrollBar();
        TweenMaterialManager.Instance.PlayTweenByName("textpushmaterial");
        TweenMaterialManager.Instance.PlayTweenByName("textevolution");        
        
        CheckPushMission();
        
    }

    public override void AfterShow()
    {
        base.AfterShow();
        // The block state is applied after the screen is shown, and then the badge alpha is set
        // fully visible.
        this.CheckBlockAfterShow();
        this.AlPhaBadge = 1;
    }


    public override void BeforeHide ()
    {
        base.BeforeHide ();
        TweenMaterialManager.Instance.StopTweenByName("textpushmaterial");
        TweenMaterialManager.Instance.StopTweenByName("textevolution");        
    }

    public void OnClickHelpEvolFusion()
    {
        // Ignored during mission 12; otherwise the help page URL is built from the server URL, the
        // help page id and the web parameters, and shown in a web view dialog.
        if (isInNewMission12)
        {
            return;
        }
        string url = string.Format("{0}/web/page?id={1}&{2}",SettingHelper.SERVER_URL,GameDefine.HELP_EVOLUTION_FUSION,SettingHelper.WebParam());
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, new object[]{HelpViewModel.WebStaticType.HelpEvolutionFusion, url});
    }

    /// <summary>
    /// If both receives for the current status exist, both panels are shown and checked, and the
    /// method returns with the switch button and scrolling left on. Otherwise only one panel is
    /// shown, with scrolling and the switch button off: fusion wins when it is available and
    /// evolution is the fallback. For example, a normal monster with only MonsterEvoReceive set
    /// gets EvoPanel alone and the evolution title.
    /// </summary>
    public void CheckActionType()
    {
        if(isNormalStatus)
        {
            if (CurMonster.MonsterEvoReceive != null && CurMonster.MonsterFusionReceive != null)
            {               
                FusionPanel = true;
                EvoPanel = true;
                CheckEvoCondition();
                CheckFusionCondition();
                return;
            }
        }else
        {
            if (CurMonster.MonsterTransformEvoReceive != null && CurMonster.MonsterTransformFusionReceive != null)
            {               
                FusionPanel = true;
                EvoPanel = true;
                CheckEvoCondition();
                CheckFusionCondition();
                return;
            }
        }

        ShowSwitchBtn = false;
        this.scrollRectManager.enabled = false;        
        if (isNormalStatus)
        {
            if(CurMonster.MonsterFusionReceive != null)
            {
                FusionPanel = true;
                CheckFusionCondition();
                SetTitle(GameDefine.FUSION_BOX_NAME);
            }else
            {
                EvoPanel = true;
                CheckEvoCondition();
                SetTitle(GameDefine.EVOLUTION_BOX_NAME);
            }

        }else
        {
            // In transform status, fusion is available only when the master's TransformFusionObj
            // has a monster id that is neither empty nor "0".
            if(!String.IsNullOrEmpty(CurMonster.MasterMonster.TransformFusionObj.MonsterId) && CurMonster.MasterMonster.TransformFusionObj.MonsterId != "0")
            {
                FusionPanel = true;
                CheckFusionCondition();
                SetTitle(GameDefine.FUSION_BOX_NAME);
            }else
            {
                EvoPanel = true;
                CheckEvoCondition();
                SetTitle(GameDefine.EVOLUTION_BOX_NAME);
            }
        }
    }

	public void CheckScrollStatus()
	{
        // During mission 12 the size is left as it is; CheckBlockAfterShow then disables
        // scrolling.
        if (isInNewMission12)
        {
            return;
        }

		if(FusionPanel && EvoPanel)
		{			
            // Both panels give a full-width 1280 x 793 view that can scroll; a single panel gives
            // 640 x 793 with scrolling off.
            ScrollView.GetComponent<RectTransform>().sizeDelta = new Vector2(Width,793f);
			this.scrollRectManager.enabled = true;
		}
		else
		{
			ScrollView.GetComponent<RectTransform>().sizeDelta  = new Vector2(Width / 2,793f);
			this.scrollRectManager.enabled = false;				
		}
	}

    /// <summary>
    /// Fills EvoMonster from GetConfirm, with the second argument false here and true in
    /// CheckFusionCondition, and the third true only in transform status. A successful
    /// CheckEvolutionCondition sets EvoBlack; a failure stores the error text for ShowPopupDetails.
    /// </summary>
    public void CheckEvoCondition()
    {
        if(isNormalStatus)
        {
           EvoMonster = (UserMonster)evolutionService.GetConfirm(CurMonster, false,false);
        }else
        {
            EvoMonster = (UserMonster)evolutionService.GetConfirm(CurMonster, false,true);
        }

        BlackEvoIcon = collectionService.IsUserMonsterExistCollection(EvoMonster.MonsterId);

		BusinessResult result = evolutionService.CheckEvolutionCondition (CurMonster.Id,false);
		if(result.result == BusinessResult.SUCCESS)
		{
            EvoBlack = true;
        }
		else 
		{            
            EvoBlack = false;
			ErrorEvoStr = result.errorMessage;
		}
	}

    /// <summary>
    /// Mirrors CheckEvoCondition for fusion; the material list is refreshed even when the check
    /// fails, so it always reflects the latest result.
    /// </summary>
    public void CheckFusionCondition()
    {
        if(isNormalStatus)
        {
            FusionMonster = (UserMonster)evolutionService.GetConfirm(CurMonster, true,false);
        }else{
            FusionMonster = (UserMonster)evolutionService.GetConfirm(CurMonster, true,true);
        }
        BlackFusionIcon = collectionService.IsUserMonsterExistCollection(FusionMonster.MonsterId);

        ListFusionMonsters.Clear();
        EvolutionService.FusionResult result = evolutionService.CheckFusionCondition(CurMonster.Id);
        ListFusionMonsters.AddRange(result.MonsterMaterialList);
        if (result.result == BusinessResult.SUCCESS)
        {
            FusionBlack = true;
        }
        else 
        {            
            FusionBlack = false;
            ErrorFusionStr = result.errorMessage;
        }
    }


    /// <summary>
    /// Snaps to a stop after a drag. With scrollPos.x = -300 on the left side, dropping below -400
    /// moves to -940 (-300 - 640) and switches to fusion, while anything above that moves back. On
    /// the right side, the return threshold is -200 - 640 = -840, so dropping above it moves back
    /// to -300 and the evolution title. Full switches take 0.2 s and snap-backs 0.1 s.
    /// </summary>
    public void OnEndDragScrollRect()
    {
        if(isLeft && ScrollView.transform.localPosition.x < scrollPos.x/3 + scrollPos.x)
        {
			LeanTween.moveLocalX(ScrollView,scrollPos.x - Width/2,0.2f);
			isLeft = false;
			SetTitle(GameDefine.FUSION_BOX_NAME);
        }
        else if(isLeft && ScrollView.transform.localPosition.x > scrollPos.x/3 + scrollPos.x)
        {
			LeanTween.moveLocalX(ScrollView,scrollPos.x,0.1f);
        }
        else if(!isLeft && ScrollView.transform.localPosition.x > scrollPos.x/3*2 - Width/2)
        {
			LeanTween.moveLocalX(ScrollView,scrollPos.x,0.2f);
			isLeft = true;
			SetTitle(GameDefine.EVOLUTION_BOX_NAME);
        }
        else
        {
			LeanTween.moveLocalX(ScrollView,scrollPos.x - Width/2,0.1f);
        }
    }

    public void OnSwitchPage(bool isSwitch)
    {
        if(isInNewMission12)
        {
            return;
        }
        if(isSwitch)
        {
            LeanTween.moveLocalX(ScrollView,scrollPos.x - Width/2,0.2f);
            SetTitle(GameDefine.FUSION_BOX_NAME);
        }else
        {
            LeanTween.moveLocalX(ScrollView,scrollPos.x,0.2f);
            SetTitle(GameDefine.EVOLUTION_BOX_NAME);
        }
        // isLeft is set after the tween starts, so it always matches the side being moved to.
        isLeft = !isSwitch;
    }

    public void OnEvolutionClick()
    {
        if(EvoBlack)
        {
            // During mission 12 the guiding arrow is hidden before the confirm dialog opens.
            if (isInNewMission12)
            {
                RedArrow.SetActive(false);
            }
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_EVOLUTION_CONFIRM, DialogContext.CreateCallBacks(OnConfirmEvo), CurMonster, EvoMonster, GameDefine.EVOLUTION);
        }
        else
        {
            ShowPopupDetails(ErrorEvoStr);
        }
    }

    public void OnFusionClick()
    {
        if(FusionBlack)
        {
            // On confirm, the dialog calls OnConfirmFusion; closing it without confirming leaves
            // the screen unchanged.
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_EVOLUTION_CONFIRM, DialogContext.CreateCallBacks(OnConfirmFusion), CurMonster, FusionMonster, GameDefine.FUSION);
        }
        else
        {
            // When fusion is not ready, any materials whose IsMeetCondition flag is set are
            // offered in the assist over-limit dialog instead; only when there are none is the
            // stored error shown.
            if (CurMonster != null && CurMonster.DataMaterialFusions != null && CurMonster.DataMaterialFusions.Count > 0)
            {
                List<AssistOverLimitMonster> lstAssistOverLimitMonster = new List<AssistOverLimitMonster>();
                for (int i = 0; i < CurMonster.DataMaterialFusions.Count; i++)
                {
                    if (CurMonster.DataMaterialFusions[i].IsMeetCondition)
                    {
                        lstAssistOverLimitMonster.Add(new AssistOverLimitMonster(CurMonster.DataMaterialFusions[i].MasterMonsterId));
                    }
                }

                if (lstAssistOverLimitMonster != null && lstAssistOverLimitMonster.Count > 0)
                {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ASSIST_OVER_LIMIT, null, lstAssistOverLimitMonster);
                    return;
                }
            }

            ShowPopupDetails(ErrorFusionStr);
        }
    }

    /// <summary>
    /// Processes the fusion in transform mode when the status is not normal. On success, it
    /// collapses the view to the fusion panel alone and switches to the fusion animation with the
    /// materials. It then refreshes the monster box if that scene is loaded, and sets
    /// lastTeamSerialize to "-1" when the team check reports the new monster. On failure nothing
    /// visible happens.
    /// </summary>
    public void OnConfirmFusion(params object[] args)
    {
        BusinessResult result = (BusinessResult)evolutionService.ProcessFusion(CurMonster.Id, !isNormalStatus);

        if (result.result == BusinessResult.SUCCESS)
        {
            EvoPanel = false;
            ScrollView.GetComponent<RectTransform>().sizeDelta  = new Vector2(Width / 2, 793f);
            this.scrollRectManager.enabled = false;
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_ANIMATION_FUSION, "fusion", true, CurMonster,FusionMonster,CurMonster.DataMaterialFusions);

            MonsterBoxViewModel monsterBoxViewModel = (MonsterBoxViewModel) SceneManager.Instance.GetRef(ContextEnum.SCENE_MONSTER_BOX);
            if(monsterBoxViewModel != null)
			{
				monsterBoxViewModel.RefreshListMonster();
			}

            MypageViewModel mypageViewModel = (MypageViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_MYPAGE);
            if (mypageViewModel != null && mypageViewModel.UiTeamView.CheckMonsterInTeamChange(FusionMonster))
            {
                mypageViewModel.TeamViewController.lastTeamSerialize = "-1";
            }
        }
    }

    public void OnConfirmEvo(params object[] args)
    {
        // Same flow as OnConfirmFusion for evolution, except that the panel layout is left
        // unchanged before the animation scene opens.
        BusinessResult result = (BusinessResult)evolutionService.ProcessEvolution(CurMonster.Id, !isNormalStatus);

        if (result.result == BusinessResult.SUCCESS)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_ANIMATION_EVOLUTION, "evolution", true, CurMonster, EvoMonster, CurMonster.DataMaterialEvolutions);

            MonsterBoxViewModel monsterBoxViewModel = (MonsterBoxViewModel) SceneManager.Instance.GetRef(ContextEnum.SCENE_MONSTER_BOX);
			if(monsterBoxViewModel != null)
			{
				monsterBoxViewModel.RefreshListMonster();
			}

            MypageViewModel mypageViewModel = (MypageViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_MYPAGE);
            if (mypageViewModel != null && mypageViewModel.UiTeamView.CheckMonsterInTeamChange(EvoMonster))
            {
                mypageViewModel.TeamViewController.lastTeamSerialize = "-1";
            }
        }
    }

    /// <summary>
    /// Maps a stored error message to a dialog. Only the not-enough-gold case uses the custom gold
    /// dialog, and any other text, empty included, falls through to the monster-in-team message.
    /// </summary>
    public void ShowPopupDetails(string resultString)
    {
        if (resultString == BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_LEVEL)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.REBIRTH_NOT_ENOUGH_LEVEL_TITLE, GameDefine.REBIRTH_NOT_ENOUGH_LEVEL_MESS);
        }
        else if (resultString == BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_GOLD)
        {
            // Show popup lack gold
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_NOT_ENOUGH_GOLD, null, GameDefine.REBIRTH_NOT_ENOUGH_GOLD_TITLE, GameDefine.REBIRTH_NOT_ENOUGH_GOLD_MESS);
        }
        else if (resultString == BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_MATERIAL)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.REBIRTH_NOT_ENOUGH_GOLD_TITLE, GameDefine.REBIRTH_NOT_ENOUGH_GOLD_MESS);
        }
        else
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.MONSTER_IS_IN_TEAM_TITLE, GameDefine.MONSTER_IS_IN_TEAM_MESSAGE);
        }

    }

    public void OnCancelEvo(params object[] args)
    {
    }

    public void SetTitle(string name)
    {
        // Stores the name in the inherited title field and then pushes it to the header.
        title = name;
        ChangeHeaderName(title);
    }

    public void OnShowMonsterMaxParamEvo()
    {
        // Passes the master monster id of the evolution target; OnShowMonsterMaxParamFusion does
        // the same for the fusion target.
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MONSTER_MAX_PARAM, null, EvoMonster.MasterMonster.Id);
    }

    public void OnShowMonsterMaxParamFusion()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MONSTER_MAX_PARAM, null, FusionMonster.MasterMonster.Id);
    }

    /// <summary>
    /// Builds the same assist list as OnFusionClick, but regardless of FusionBlack, and shows
    /// nothing when no material meets its condition.
    /// </summary>
    public void ShowDialogAssistOverLimitOnTap()
    {
        if (CurMonster != null && CurMonster.DataMaterialFusions != null && CurMonster.DataMaterialFusions.Count > 0)
        {
            List<AssistOverLimitMonster> lstAssistOverLimitMonster = new List<AssistOverLimitMonster>();
            for (int i = 0; i < CurMonster.DataMaterialFusions.Count; i++)
            {
                if (CurMonster.DataMaterialFusions[i].IsMeetCondition)
                {
                    lstAssistOverLimitMonster.Add(new AssistOverLimitMonster(CurMonster.DataMaterialFusions[i].MasterMonsterId));
                }
            }

            if (lstAssistOverLimitMonster != null && lstAssistOverLimitMonster.Count > 0)
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ASSIST_OVER_LIMIT, null, lstAssistOverLimitMonster);
            }
        }
    }
    #region [mission push]
    /// <summary>
    /// Mission 12 disables scrolling and the arrow animation. Under push mission v2 with
    /// AreaService reporting the special area start, the fusion button is blocked when the switch
    /// button shows, and scrolling and the arrow stop. Otherwise the block is removed, scrolling is
    /// on only when both panels show, and the arrow animates.
    /// </summary>
    public void CheckBlockAfterShow()
    {
        if (isInNewMission12)
        {
            this.scrollRectManager.enabled = false;
            ArrowAnimator.enabled = false;
            return;
        }
        if (VersionControl.IsApplyPushMissionV2 && SF.Get<AreaService>().CheckStartInitSpecialArea())
        {
            BlockBtnFusion.SetActive(this.ShowSwitchBtn);
            this.scrollRectManager.enabled = false; 
            ArrowAnimator.enabled = false;
        }
        else
        {
            BlockBtnFusion.SetActive(false);
            this.scrollRectManager.enabled = FusionPanel && EvoPanel;
            ArrowAnimator.enabled = true;
        }
    }
    public void CheckPushMission()
    {
        // Shows the red arrow and locks the back button and footer during mission 12; the other
        // branch undoes the arrow and locks but leaves BlockBtnFusion to CheckBlockAfterShow.
        if (isInNewMission12)
        {
            RedArrow.SetActive(true);
            LockBtnBack(true);
            SceneManager.Instance.BlockAllFooter(true);
            BlockBtnFusion.SetActive(this.ShowSwitchBtn);
        }
        else
        {
            RedArrow.SetActive(false);
            LockBtnBack(false);
            SceneManager.Instance.BlockAllFooter(false);
        }

    }
    public void CheckInMission12()
    {        
        // Reset first, so the flag is true only when push mission v2 is on, the mission exists and
        // is active, its status is NEW or VIEWED, and its id matches MISSION_VER2_12.
        isInNewMission12 = false;
        if (VersionControl.IsApplyPushMissionV2)
        {
            AppData.UserMission missionTraining1 = missionService.GetUserMission(GameDefine.MISSION_VER2_12);
            if (missionTraining1 != null)
            {
                if (missionTraining1.IsActived)
                {
                    if (missionTraining1.StatusType == MissionStatusTypeEnum.NEW || missionTraining1.StatusType == MissionStatusTypeEnum.VIEWED)
                    {
                        if (missionTraining1.Id == GameDefine.MISSION_VER2_12)
                        {
                            isInNewMission12 = true;
                            return;
                        }
                    }
                }
            }
            
        }
        
    }
    #endregion
    
    private string _iconItem1;
    public string IconItem1 
    { 
        get{ 
            return _iconItem1; 
        }
        set{ 
            _iconItem1 = value; 
            NotifyProperty("IconItem1", _iconItem1);
        }
    }
    private string _iconItem2;
    public string IconItem2 
    { 
        get{ 
            return _iconItem2; 
        }
        set{ 
            _iconItem2 = value; 
            NotifyProperty("IconItem2", _iconItem2);
        }
    }

    /// <summary>
    /// Each listed scrollbar is set back to value 1 on every BeforeShow.
    /// </summary>
    public List<Scrollbar> listScrollBarActiveSkill;
    public void ResetScrollBar()
    {
        if (listScrollBarActiveSkill != null && listScrollBarActiveSkill.Count>0)
        {
            for (int i = 0;  i < listScrollBarActiveSkill.Count; i++)
	        {
		        listScrollBarActiveSkill[i].value = 1f;
	        }
        }
    }

    private float _alPhaBadge;
    /// <summary>
    /// Bound badge opacity; AfterShow sets it to 1, and the fade tweens in AlphaExpire write it
    /// through UpdateAlPhaBadge.
    /// </summary>
    public float AlPhaBadge
    {
        get
        {
            return this._alPhaBadge;
        }
        set
        {
            this._alPhaBadge = value;
            NotifyProperty("AlPhaBadge", value);
        }
    }
    private void UpdateAlPhaBadge(float val)
    {
        this.AlPhaBadge = val;
    }

    /// <summary>
    /// One cycle fades in over 0.6 s, waits 1.3 s from its start, fades out over 0.6 s, waits 0.5 s
    /// and restarts itself by name, so each cycle lasts 1.8 s.
    /// </summary>
    private IEnumerator AlphaExpire()
    {
        LeanTween.value(this.gameObject, 0, 1, 0.6f).setOnUpdate(UpdateAlPhaBadge);
        yield return new WaitForSeconds(1.3f);
        LeanTween.value(this.gameObject, 1, 0, 0.6f).setOnUpdate(UpdateAlPhaBadge);
        yield return new WaitForSeconds(0.5f);
        base.StartCoroutine("AlphaExpire");

    }
}
