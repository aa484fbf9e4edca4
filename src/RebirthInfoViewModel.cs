/*
 * Drives the rebirth info panel by picking a monster, asking the rebirth service whether rebirth
 * is allowed, and exposing cost, button text, max-level flag and enable flag as notifying
 * properties for data binding. The monster comes from the first PassParams argument or from the
 * rebirth scene's controller. ResetData must run after userMonster is set, since every check reads
 * it. The click handlers branch on the stored validation result: when allowed they navigate
 * onward, possibly after a skill-rebirth dialog, and when blocked they show a dialog chosen from
 * the stored error text.
 */
using System;
using UnityEngine;
using AppData;
using UL2 = MyUILib.Listener;
using UD2 = MyUILib.Distributor;
using System.Linq;
using MyUILib;

public class RebirthInfoViewModel : SceneContext
{
    public MonsterRebirthViewModel mainController;
    [SerializeField] AppData.UserMonster _userMonster;
    [SerializeField] string _btnText = String.Empty;
    [SerializeField] string _rebirthCost = String.Empty;
    [SerializeField] bool _isBlack;
    [SerializeField] bool _isShowMaxLevel;
    [SerializeField] string _learnSkillImgId = String.Empty;
    /// <summary>
    /// Holds the failure reason from the last CheckValidate; it is not cleared on success, but the
    /// click handlers read it only when IsBlack is false.
    /// </summary>
    string ErrorMessage = String.Empty;
    AppData.UserMonster nextMonster;
    /// <summary>
    /// Resolved once, when the instance is created, through SF.Get.
    /// </summary>
    RebirthService rebirthService = SF.Get<RebirthService>();

    /// <summary>
    /// Each setter below stores the value and then calls NotifyProperty with the property's name so
    /// bound views refresh; the string has to match the property name.
    /// </summary>
    public AppData.UserMonster userMonster
    {
        get
        {
            return _userMonster;
        }
        set
        {
            _userMonster = value;
            NotifyProperty("userMonster", value);
        }
    }

    public bool IsBlack
    {
        get { return _isBlack; }
        set
        {
            _isBlack = value;
            NotifyProperty("IsBlack", value);
        }
    }
    public string BtnText
    {
        get { return _btnText; }
        set
        {
            _btnText = value;
            NotifyProperty("BtnText", value);
        }
    }
    public string RebirthCost
    {
        get { return _rebirthCost; }
        set
        {
            _rebirthCost = value;
            NotifyProperty("RebirthCost", value);
        }
    }
    public bool IsShowMaxLevel
    {
        get { return _isShowMaxLevel; }
        set
        {
            _isShowMaxLevel = value;
            NotifyProperty("IsShowMaxLevel", value);
        }
    }
    public string LearnSkillImgId
    {
        get { return _learnSkillImgId; }
        set
        {
            _learnSkillImgId = value;
            NotifyProperty("LearnSkillImgId", value);
        }
    }

    /// <summary>
    /// Looks up the rebirth scene controller only if none is assigned yet, then loads the
    /// learn-skill image id from the CommonResource config.
    /// </summary>
    public override void BeforeLoad()
    {
        base.BeforeLoad();
        if (mainController == null)
        {
            mainController = (MonsterRebirthViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_REBIRTH);
        }
        LearnSkillImgId = SF.Get<MasterAppSettingService>().GetConfig<CommonResource>().LearnSkillImageId;
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Reassigned on every call, so PassParams always works against the current rebirth scene
        // reference.
        mainController = (MonsterRebirthViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_REBIRTH);
        // A UserMonster as first argument means the panel was opened directly for that monster:
        // history is cleared and the back button is routed to the rebirth scene through
        // OnClickBack; otherwise the controller's monster is shown.
        if (args.Length > 0 && args[0] is AppData.UserMonster)
        {
            userMonster = args[0] as AppData.UserMonster;
            SceneManager.Instance.ClearHistory();
            OnBtnBackClick += OnClickBack;
        }
        else
        {
            userMonster = mainController.userMonster;
        }
        // Runs last so cost and validation use the monster assigned just above.
        ResetData();
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MONSTER;
        }
    }
    void OnClickBack()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_REBIRTH);
    }

    public void ResetData()
    {
        // The "0,0" pattern groups thousands with the current culture's separator and keeps at
        // least two digits, so 12345 gives "12,345" and 5 gives "05".
        RebirthCost = String.Format("{0:0,0}", userMonster.RebirthCost);
        CheckValidate();
        // A level at or above MaxLevel turns on the max-level marker.
        if (userMonster.Level >= userMonster.MaxLevel)
        {
            IsShowMaxLevel = true;
        }
        else
        {
            IsShowMaxLevel = false;
        }
    }

    public void OnLearnSkillClick()
    {
        if (IsBlack)
        {
            // Navigation goes straight to skill learning when there are no transform skills to
            // show, or when the history contains both fusion and evolution and neither receive
            // field is set; any other case opens the skill-rebirth dialog first, whose OK runs
            // OnClickOk with the same navigation.
            if (userMonster.MasterSkillTransformForShow.Count == 0 || (userMonster.ActionHistoryList.Contains(MonsterActionType.FUSION) && userMonster.ActionHistoryList.Contains(MonsterActionType.EVOLUTION)
                && userMonster.MonsterEvoReceive == null && userMonster.MonsterFusionReceive == null))
            {
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_LEARN_SKILL, SceneLearnSkillViewModel.LearnSkillState.Rebirth, this, userMonster.MasterRebirthSkill);
            }
            else
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SKILL_REBIRTH, DialogContext.CreateCallBacks(OnClickOk), userMonster);
            }
        }
        else
        {
            // The level and gold errors get their own dialogs; any other error shows the plain
            // message dialog using the gold title and text.
            if (ErrorMessage == BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_LEVEL)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.REBIRTH_NOT_ENOUGH_LEVEL_TITLE, GameDefine.REBIRTH_NOT_ENOUGH_LEVEL_MESS);
            }
            else if (ErrorMessage == BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_GOLD)
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_NOT_ENOUGH_GOLD, null, GameDefine.REBIRTH_NOT_ENOUGH_GOLD_TITLE, GameDefine.REBIRTH_NOT_ENOUGH_GOLD_MESS);
            }
            else
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.REBIRTH_NOT_ENOUGH_GOLD_TITLE, GameDefine.REBIRTH_NOT_ENOUGH_GOLD_MESS);
            }
        }
    }
    /// <summary>
    /// Uses the same condition as OnLearnSkillClick, but opens the rebirth confirm screen with
    /// GameDefine.OUT_OF_RANGE_SKILL_SLOT so the flow continues without picking a skill slot; the
    /// dialog path continues through OnClickOkIgnoreSkill.
    /// </summary>
    public void OnForgetRebirthSkill()
    {
        if (IsBlack)
        {
            if (userMonster.MasterSkillTransformForShow.Count == 0 || (userMonster.ActionHistoryList.Contains(MonsterActionType.FUSION) && userMonster.ActionHistoryList.Contains(MonsterActionType.EVOLUTION)
                && userMonster.MonsterEvoReceive == null && userMonster.MonsterFusionReceive == null))
            {
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_REBIRTH_CONFIRM, MonsterRebirthConfirmViewModel.BoxStatus.Confirm.ToString(), userMonster, GameDefine.OUT_OF_RANGE_SKILL_SLOT);
            }
            else
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SKILL_REBIRTH, DialogContext.CreateCallBacks(OnClickOkIgnoreSkill), userMonster);
            }
        }
        else
        {
            if (ErrorMessage == BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_LEVEL)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.REBIRTH_NOT_ENOUGH_LEVEL_TITLE, GameDefine.REBIRTH_NOT_ENOUGH_LEVEL_MESS);
            }
            else if (ErrorMessage == BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_GOLD)
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_NOT_ENOUGH_GOLD, null, GameDefine.REBIRTH_NOT_ENOUGH_GOLD_TITLE, GameDefine.REBIRTH_NOT_ENOUGH_GOLD_MESS);
            }
            else
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.REBIRTH_NOT_ENOUGH_GOLD_TITLE, GameDefine.REBIRTH_NOT_ENOUGH_GOLD_MESS);
            }
        }
    }
    /// <summary>
    /// Checks the monster by id: SUCCESS enables the action with the learn-skill label, while a
    /// failure stores the error and picks the level, material or, for any other reason, gold label.
    /// </summary>
    public void CheckValidate()
    {
        var value = rebirthService.CheckRebirthCondition(userMonster.Id);
        if (value.result == BusinessResult.SUCCESS)
        {
            IsBlack = true;
            BtnText = GameDefine.LEARN_SKILL_BTN;
        }
        else
        {
            IsBlack = false;
            ErrorMessage = value.errorMessage;
            if (ErrorMessage == BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_LEVEL)
            {
                BtnText = GameDefine.VALIDATE_LEVEL;
            }
            else if (ErrorMessage == BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_MATERIAL)
            {
                BtnText = GameDefine.VALIDATE_MATERIAL;
            }
            else
            {
                BtnText = GameDefine.VALIDATE_GOLD;
            }
        }
    }
    /// <summary>
    /// Dialog OK callbacks ignore their arguments and repeat the navigation of the matching direct
    /// path in the two click handlers.
    /// </summary>
    public void OnClickOk(params object[] args)
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_LEARN_SKILL, SceneLearnSkillViewModel.LearnSkillState.Rebirth, this, userMonster.MasterRebirthSkill);
    }
    public void OnClickOkIgnoreSkill(params object[] args)
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_REBIRTH_CONFIRM, MonsterRebirthConfirmViewModel.BoxStatus.Confirm.ToString(), userMonster, GameDefine.OUT_OF_RANGE_SKILL_SLOT);
    }
}
