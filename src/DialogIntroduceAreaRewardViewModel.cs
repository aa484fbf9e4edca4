/*
 * Shows an area's introduction or clear-reward image in a scrollable dialog and can send the
 * player from it to a linked scene. PassParams picks the mode from the argument count and loads
 * the image through TextureManager. OnSpriteLoaded then sizes the scroll view to the image, or
 * caps it at maxHeightDialog. OnClickButtonAutoScroll sets a stop position that Update approaches
 * in fixed steps. In home mode, OnOkClick may follow the area's scene link through
 * OnHandleOpenScene, OpenStageArea and ShowNormalArea, each gated by mission and area state, and
 * CheckForceMission can block that link beforehand.
 */
using Foundation.Databinding.Model;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class DialogIntroduceAreaRewardViewModel : DialogContext
{
    /// <summary>
    /// Starts as an empty instance, but PassParams can replace it with null when the argument is
    /// not a MasterArea.
    /// </summary>
    [SerializeField]
    AppData.MasterArea _masterArea = new AppData.MasterArea();

    [SerializeField]
    bool _loadDone;

    /// <summary>
    /// Cleared by PassParams, and by OnValueChange once the scroll bar reaches 0.
    /// </summary>
    [SerializeField] bool _isBlockBtnClose;
    [SerializeField] string _textButton = string.Empty;
    /// <summary>
    /// Recomputed by CheckForceMission on every PassParams; when true, OnOkClick skips the scene
    /// link.
    /// </summary>
    private bool BlockLink = false;

    /// <summary>
    /// Defaults to INTRODUCE_REWARD_HOME, the first enum member, and keeps its previous value when
    /// PassParams receives no arguments.
    /// </summary>
    TypeDialog typeDialog;

    public Image mainImage;

    AppData.UserArea userArea;

    public ScrollRect ScrollRect;
    public Scrollbar scrollBar;
    public Button btnClose; 

    /// <summary>
    /// Pixel height of the loaded sprite, which AfterShow reads to size one auto-scroll step.
    /// </summary>
    float HeightImage;
    /// <summary>
    /// Seconds accumulated since the last auto-scroll step.
    /// </summary>
    float timePressDown = 0f;
    bool isAutoScroll = false;
    /// <summary>
    /// Normalized distance that one auto-scroll click covers; computed in AfterShow.
    /// </summary>
    float sizeToStop = 0;
    /// <summary>
    /// Height cap for the scroll view: 845 in area-list mode and 800 otherwise, set at the end of
    /// PassParams.
    /// </summary>
    int maxHeightDialog = 800;

    //service
    AreaService areaService = SF.Get<AreaService>();
    MissionService missionService = SF.Get<MissionService>();

    /// <summary>
    /// speedScroll is subtracted from verticalNormalizedPosition on each step, and LIMIT_TIME is
    /// the minimum accumulated time between steps.
    /// </summary>
    public float speedScroll = 0.04f;
    public float LIMIT_TIME = 0.01f;
    /// <summary>
    /// Normalized position at which auto-scroll stops; each click sets it again.
    /// </summary>
    private float stopValue = 1f;

    #region Properties

    public AppData.MasterArea MasterArea
    {
        get { return _masterArea; }

        set
        {
            _masterArea = value;
            NotifyProperty("MasterArea", value);
        }
    }

    public bool LoadDone
    {
        get
        {
            return _loadDone;
        }

        set
        {
            _loadDone = value;
            NotifyProperty("LoadDone", value);
        }
    }

    public string TextButton
    {
        get { return _textButton; }

        set
        {
            _textButton = value;
            NotifyProperty("TextButton", value);
        }
    }

    public bool IsBlockBtnClose
    {
        get { return _isBlockBtnClose; }

        set
        {
            _isBlockBtnClose = value;
            NotifyProperty("IsBlockBtnClose", value);
        }
    }

    /// <summary>
    /// 変数を渡す
    /// </summary>
    /// <param name="args"></param>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        IsBlockBtnClose = false;
        // Closing is enabled at the start of every PassParams.
        this.btnClose.enabled = true;

        // Runs before the arguments are read, so BlockLink is recomputed even when no arguments
        // arrive.
        this.CheckForceMission();

        if (args != null && args.Length > 0)
        {
            // One argument means home mode with only the area. Two arguments mean a TypeDialog
            // followed by the area.
            if (args.Length == 1)
            {
                typeDialog = TypeDialog.INTRODUCE_REWARD_HOME;

                // LoadDone stays false until OnSpriteLoaded runs, or turns true at once when there
                // is no image to load.
                this.LoadDone = false;

                this.MasterArea = args[0] as AppData.MasterArea;
                if (this.MasterArea != null && !string.IsNullOrEmpty(this.MasterArea.ImagePopupIntroduceId))
                {
                    TextureManager.Instance.LoadResourceToSprite(this.MasterArea.ImagePopupIntroduceId, (sprite) =>
                    {
                        this.OnSpriteLoaded(this.mainImage, sprite);
                    },true);
                    // Button text comes from the area only when an image id exists; otherwise
                    // TextButton keeps its earlier value.
                    this.TextButton = this.MasterArea.TextButtonIntroduce;
                }
                else
                {
                    this.LoadDone = true;
                }
            }
            else if(args.Length == 2)
            {
                this.LoadDone = false;

                // args[0] must be a boxed TypeDialog, or the unboxing cast throws.
                this.typeDialog = (TypeDialog)args[0];

                this.MasterArea = args[1] as AppData.MasterArea;
                if (this.MasterArea != null && !string.IsNullOrEmpty(this.MasterArea.ImagePopupIntroduceClearReward))
                {
                    TextureManager.Instance.LoadResourceToSprite(this.MasterArea.ImagePopupIntroduceClearReward, (sprite) =>
                    {
                        this.OnSpriteLoaded(this.mainImage, sprite);
                    }, true);
                }
                else
                {
                    this.LoadDone = true;
                }
                // Two-argument mode always labels the button OK, whether or not an image loads.
                this.TextButton = GameDefine.OK;
            }
        }

        if(this.typeDialog == TypeDialog.INTRODUCE_REWARD_AREA_LIST)
        {
            maxHeightDialog = 845;
        }
        else
        {
            maxHeightDialog = 800;
        }
    }

    public override void AfterShow()
    {
        base.AfterShow();

        // Derives the normalized distance of one click from HeightImage. For example, a 2304-pixel
        // image gives 752 / (2304 - 800) = 0.5, so each click covers half the range. It uses
        // whatever value HeightImage holds when AfterShow runs.
        sizeToStop = 752f / (HeightImage - 800);
    }

    public override void AfterHide()
    {
        base.AfterHide();
        // Drops the sprite and halts auto-scroll, so a later show neither keeps scrolling nor
        // displays the old image.
        mainImage.sprite = null;
        isAutoScroll = false;
    }

    /// <summary>
    /// While auto-scroll is on, each time the accumulated time reaches LIMIT_TIME the position
    /// drops by speedScroll. Because the timer resets to 0 instead of being reduced, at most one
    /// step happens per frame. With the defaults, going from 1.0 toward a stopValue of 0.5, the
    /// thirteenth step reaches about 0.48 and ends the scroll, so it can pass stopValue by up to
    /// one step. The check against 0 also stops it at the bottom.
    /// </summary>
    private void Update()
    {
        if (isAutoScroll)
        {
            timePressDown += Time.deltaTime;
            if (timePressDown >= this.LIMIT_TIME)
            {
                timePressDown = 0;
                this.ScrollRect.verticalNormalizedPosition -= speedScroll;

                if (this.ScrollRect.verticalNormalizedPosition <= this.stopValue || this.ScrollRect.verticalNormalizedPosition <= 0f)
                {
                    isAutoScroll = false;
                }
            }
        }
    }

    #endregion

    #region UI EVENT

    public void OnClickButtonAutoScroll()
    {
        this.isAutoScroll = true;
        this.timePressDown = 0;
        // The stop target is measured from the current position, for example 1.0 - 0.5 = 0.5. A
        // sizeToStop larger than the current position gives a negative target, and then the bottom
        // check ends the scroll.
        this.stopValue = this.ScrollRect.verticalNormalizedPosition - sizeToStop;
    }

    /// <summary>
    /// OKボタンを押す
    /// </summary>
    public void OnOkClick()
    {
        // Only home mode follows the scene link and clears the stored introduction id; in both
        // modes callback 0 then fires.
        if(this.typeDialog == TypeDialog.INTRODUCE_REWARD_HOME)
        {
            if(!BlockLink && this.MasterArea != null && this.MasterArea.SceneLinkObj != null)
            {
                OnHandleOpenScene(this.MasterArea.SceneLinkObj.SceneType, this.MasterArea.SceneLinkObj.ExtraParam);
            }
            // The stored id is cleared even when BlockLink stopped navigation.
            SF.Get<UserPreferenceService>().SetString(GameDefine.SHOW_POPUP_INTRODUCE_AREA_REWARD_ID, string.Empty);
        }
        this.DialogCallBack(0);
    }

    public void OnValueChange()
    {
        // Re-enables closing once the scroll bar value reaches 0.
        if (IsBlockBtnClose && scrollBar.value <= 0)
        {
            IsBlockBtnClose = false;
            this.btnClose.enabled = true;
        }
    }

    /// <summary>
    /// Navigates only when the relevant mission is COMPLETED or DONE, or when no such user mission
    /// exists; otherwise it returns without any message. The mission is MISSION_4, or
    /// MISSION_VER2_4 under IsApplyPushMissionV2. Params is passed on to OpenStageArea for area
    /// lookups.
    /// </summary>
    public void OnHandleOpenScene(SceneLinkType sceneType,string Params)
    {
        AppData.UserMission userMission;
        if (!VersionControl.IsApplyPushMissionV2)
        {
            userMission = missionService.GetUserMission(GameDefine.MISSION_4);
        }
        else
        {
            userMission = missionService.GetUserMission(GameDefine.MISSION_VER2_4);
        }

        if (userMission != null)
        {
            if (userMission.StatusType != MissionStatusTypeEnum.COMPLETED && userMission.StatusType != MissionStatusTypeEnum.DONE)
            {
                return;
            }
        }

        // Scene types not listed here cause no navigation.
        switch (sceneType)
        {
            case SceneLinkType.NORMAL_QUEST_SINGLE://ストーリー選択画面
                this.OpenStageArea(sceneType, Params);
                break;
            case SceneLinkType.EVOLUTION://モンスター進化
                // Under push mission v2, evolution stays blocked with a message until
                // MISSION_VER2_12 is unlocked.
                if(VersionControl.IsApplyPushMissionV2 && !missionService.CheckUnlockState(GameDefine.MISSION_VER2_12, false))
                {
                    SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_MESSAGE, null,
                                      GameDefine.BLOCK_FUSION_TITLE_NEW_PUSH_MISSION,
                                      string.Format(GameDefine.BLOCK_FUSION_MSG_NEW_PUSH_MISSION, CommonLogicManager.Instance.Event_Init_Name));
                }
                else
                {
                    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EVOLUTION);
                }
                break;
            case SceneLinkType.FUSION://モンスター合成
                // Fusion opens the same evolution scene with an extra true argument. Under push
                // mission v2 it is blocked with the same message while CheckStartInitSpecialArea
                // returns true.
                if(VersionControl.IsApplyPushMissionV2 && this.areaService.CheckStartInitSpecialArea())
                {
                    SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_MESSAGE, null,
                                      GameDefine.BLOCK_FUSION_TITLE_NEW_PUSH_MISSION,
                                      string.Format(GameDefine.BLOCK_FUSION_MSG_NEW_PUSH_MISSION, CommonLogicManager.Instance.Event_Init_Name));
                }
                else
                {
                    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EVOLUTION, true);
                }
                break;
            case SceneLinkType.SKILL_BOX://技水晶BOX
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_SKILL_JEWEL_BOX_HOLDER);
                break;
            case SceneLinkType.GACHA://ガチャ
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHA);
                break;
            case SceneLinkType.AREA://エリア
                this.OpenStageArea(sceneType, Params);
                break;
            case SceneLinkType.EVENT_AREA:
                this.OpenStageArea(sceneType, Params);
                break;
        }
    }

    #endregion

    /// <summary>
    /// Sets Target.color to white, records the sprite's height and assigns the sprite, then starts
    /// a short LeanTween value tween whose completion callback sizes the scroll view. LoadDone
    /// turns true right away, before that callback runs.
    /// </summary>
    public void OnSpriteLoaded(Image Target, Sprite sprite)
    {
        var originalColor = Target.color;
        Target.color = Color.white;
        if (Target != null)
        {
            this.HeightImage = sprite.rect.height;
            Target.sprite = sprite;
            LeanTween.value(gameObject, 0f, originalColor.a, 0.01f).setOnComplete(
                (object complete) =>
                {
                    // Compares the laid-out image height with the cap. A height of 1200 against
                    // 800 caps the view at 800 with the bar at the top (value 1). A height of 600
                    // sizes the view to 600 and hides the bar.
                    if (this.mainImage.rectTransform.rect.height > maxHeightDialog)
                    {
                        this.scrollBar.value = 1f;
                        this.ScrollRect.GetComponent<LayoutElement>().preferredHeight = maxHeightDialog;
                        this.ScrollRect.enabled = true; 
                    }
                    else
                    {
                        this.scrollBar.value = 1f;
                        this.scrollBar.gameObject.SetActive(false);
                        this.ScrollRect.GetComponent<LayoutElement>().preferredHeight = this.mainImage.rectTransform.rect.height;
                        this.ScrollRect.enabled = true;
                    }
                    // Home mode re-enables closing once the layout is done.
                    if (this.typeDialog == TypeDialog.INTRODUCE_REWARD_HOME)
                    {
                        this.btnClose.enabled = true;
                    }
                }
            );
            LoadDone = true;
        }
    }

    /// <summary>
    /// BlockLink ends up true only under push mission v2, and only when the mission pushed for
    /// MY_PAGE has one of the five listed ids.
    /// </summary>
    public void CheckForceMission()
    {
        this.BlockLink = false;
        if (VersionControl.IsApplyPushMissionV2)
        {
            List<string> listMission = new List<string>()
            {
                GameDefine.MISSION_VER2_2,
                GameDefine.MISSION_VER2_5,
                GameDefine.MISSION_VER2_10,
                GameDefine.MISSION_VER2_12,
                GameDefine.MISSION_VER2_13
            };

            var mission = SF.Get<MissionService>().CheckPushMission(SceneTypeEnum.MY_PAGE);
            if(mission != null)
            {
                for(var i = 0;  i < listMission.Count; i++)
                {
                    if(mission.Id == listMission[i])
                    {
                        this.BlockLink = true;
                        break;
                    }
                }
            }
        }
    }

    #region handle open scene
    /// <summary>
    /// Does nothing without a MasterArea. Area links resolve Params to a user area. Areas that are
    /// only single or only multi go straight to ShowNormalArea. Areas flagged as both, or as
    /// neither, open a selection dialog whose callbacks call ShowNormalArea.
    /// </summary>
    private void OpenStageArea(SceneLinkType sceneType, string Params)
    {
        if (this.MasterArea != null)
        {
            if (sceneType == SceneLinkType.NORMAL_QUEST_SINGLE)
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_NORMAL_QUEST_AREA_NEW);
            }
            else if (sceneType == SceneLinkType.AREA || sceneType == SceneLinkType.EVENT_AREA)
            {
                // Kept in a field because the selection-dialog callbacks read it later through
                // ShowNormalArea.
                this.userArea = this.areaService.FindById(Params);
                if (this.userArea != null)
                {
                    if (!this.userArea.MasterArea.IsSingle && this.userArea.MasterArea.IsMulti)
                    {
                        this.ShowNormalArea(false);
                        return;
                    }
                    if (!this.userArea.MasterArea.IsMulti && this.userArea.MasterArea.IsSingle)
                    {
                        this.ShowNormalArea(true);
                        return;
                    }
                    SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_SELECT_TYPE_QUEST,
                        CreateCallBacks(OnCloseSelectType, OnSelectSingle, OnSelectMulti), false);
                }
            }
        }
    }

    /// <summary>
    /// The checks run in order, and the first one that fails shows a message and stops. They are:
    /// an inactive area; a non-normal area while MISSION_VER2_13 is locked under push mission v2; a
    /// locked area when either lock flag is on; then the rank limit. A locked area with neither
    /// flag on passes through. Single play then opens the scene that matches AreaType, and any
    /// other type goes to the material pool scene. Multi play first requires MISSION_VER2_9 under
    /// push mission v2.
    /// </summary>
    public void ShowNormalArea(bool isSingle)
    {
        if (this.userArea != null)
        {
            if (!this.userArea.IsActived)
            {
                SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_MESSAGE, null, global::GameDefine.BANNER_INVALID_AREA,
                    string.Empty);
                return;
            }

            if (this.userArea.MasterArea.AreaType != AreaTypeEnum.NORMAL && VersionControl.IsApplyPushMissionV2 && !this.missionService.CheckUnlockState(GameDefine.MISSION_VER2_13))
            {
                SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_EVENT_MISSION_13, GameDefine.BLOCK_EVENT_MISSION_13_MSG, SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_13));
                return;
                    
            }
            if (this.userArea.IsLocked)
            {
                // When both flags are set, the lock-feature message is the one shown.
                if (VersionControl.IsApplyLockFeature || VersionControl.IsApplyPushMissionV2)
                {
                    if (VersionControl.IsApplyLockFeature)
                    {
                        SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_MESSAGE, null, GameDefine.LOCK_AREA_LIST,
                    global::GameDefine.BLOCK_PVP_MAX_LEVEL_MSG);
                    }
                    else if (VersionControl.IsApplyPushMissionV2)
                    {
                        SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_MESSAGE, null, GameDefine.BLOCK_EVENT_VERYHARD,
                    string.Format(global::GameDefine.BLOCK_EVENT_VERYHARD_MSG,
                    CommonLogicManager.Instance.Event_Init_Name));
                    }

                    return;
                }
            }
            //ランキング制限時の挙動
            if (this.userArea.IsLimitRank)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.LIMIT_RANK_TITLE, string.Format(GameDefine.LIMIT_RANK_MSG, userArea.LimitRankInStage));
                return;
            }
            if (isSingle)
            {
                if (this.userArea.MasterArea.AreaType == AreaTypeEnum.NORMAL)
                {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_NORMAL_QUEST_AREA_NEW, this.userArea);
                }
                else if (this.userArea.MasterArea.AreaType == AreaTypeEnum.TICKET)
                {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_TICKET_NEW, this.userArea);
                }
                else if (this.userArea.MasterArea.AreaType == AreaTypeEnum.EVENT)
                {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVENT_QUEST, this.userArea);
                }
                else
                {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_MATERIAL_QUEST_POOL, this.userArea);
                }
                return;
            }
            else
            {
                if (VersionControl.IsApplyPushMissionV2 && !this.missionService.CheckUnlockState(GameDefine.MISSION_VER2_9))
                {
                    SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_MULTI_MISSION_9, GameDefine.BLOCK_MULTI_MISSION_9_MSG, this.missionService.FindById(GameDefine.MISSION_VER2_9));
                    return;
                }
                if (this.userArea.MasterArea.AreaType == AreaTypeEnum.NORMAL)
                {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_NORMAL, MultiType.EVERYONE, this.userArea);
                }
                else if (this.userArea.MasterArea.AreaType == AreaTypeEnum.TICKET)
                {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_TICKET, MultiType.EVERYONE, this.userArea);
                }
                else if (this.userArea.MasterArea.AreaType == AreaTypeEnum.EVENT)
                {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_EVENT, MultiType.EVERYONE, this.userArea);
                }
                else
                {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_MATERIAL_POOL, MultiType.EVERYONE, this.userArea);
                }
                return;
            }
        }
    }

    /// <summary>
    /// Closing the selection dialog takes no action.
    /// </summary>
    public void OnCloseSelectType(params object[] args)
    {
    }

    public void OnSelectSingle(params object[] args)
    {
        this.ShowNormalArea(true);
    }

    public void OnSelectMulti(params object[] args)
    {
        this.ShowNormalArea(false);
    }
    #endregion

    /// <summary>
    /// Selects the dialog mode; the first member is the default value of typeDialog.
    /// </summary>
    public enum TypeDialog
    {
        INTRODUCE_REWARD_HOME,
        INTRODUCE_REWARD_AREA_LIST
    }
}
