/*
 * The in-battle pause menu. BeforeLoad reads the user's sound options and the left/right button
 * preference, and in the battle scene it fills in the area and stage panel unless the battle is
 * PVP. PassParams records the starting volumes, and BeforeHide compares against them so options
 * are saved only if a volume changed. AfterShow stops battle time for a normal battle that has not
 * reached its end turn. BeforeHide and ForceHide start it again through ResumeBattleTime. The
 * attribute and multi-auto toggles write to the user option service and then refresh the matching
 * battle UI element.
 */
using System;
using System.Collections.Generic;
using AppData;
using Battle;
using UnityEngine;
using UnityEngine.UI;

public class DialogMenuBattleViewModel : DialogTimeScaleContext
{
    /// <summary>
    /// Shows the area's attribute icon, chosen from iconAttribute in SetUpAreaData.
    /// </summary>
    public Image Attribute;
    public Image BgArea;
    public TMPro.TextMeshProUGUI AreaInfo;
    public Button btnGiveBtn;
    // デフォルトの設定
    [SerializeField]
    private UserOption _userOption;
    [SerializeField]
    private bool _isLeftBtn;
    [SerializeField]
    private bool _isShowStage;
    /// <summary>
    /// Volumes captured in PassParams; BeforeHide compares them with the current option values to
    /// decide whether to save.
    /// </summary>
    private float BgSound;
    private float SESound;
    public GameObject leftRightObj;

    /// <summary>
    /// Resolved once when the field is initialised, whereas IsOnAttribute and IsOnMultyAuto look
    /// the service up on every access.
    /// </summary>
    private UserOptionService userOptionService = SF.Get<UserOptionService>();

    /// <summary>
    /// SetUpAreaData reads indexes 0 to 5 in this order: fire, water, tree, dark, light, then any
    /// other attribute. It needs at least six entries once an area is present.
    /// </summary>
    public List<Sprite> iconAttribute = new List<Sprite>();
    public MasterArea CurArea = null;
    public MasterStage CurMasterStage = null;

    public DialogMenuBattleViewModel()
    {
    }
    /// <summary>
    /// The setter reads value.MusicBackground to send the extra "Value" notification, so it must
    /// not be given null.
    /// </summary>
    public UserOption uOption
    {
        get { return _userOption; }
        set
        {
            _userOption = value;
            SetValueAndNotify("uOption", _userOption);
            NotifyProperty("Value", _userOption.MusicBackground);
        }
    }

    public bool IsLeftBtn
    {
        get { return _isLeftBtn; }
        set
        {
            _isLeftBtn = value;
            SetValueAndNotify("IsLeftBtn", value);
        }
    }
    /// <summary>
    /// Outside the battle scene BeforeLoad never sets this, so it keeps its serialized default.
    /// </summary>
    public bool IsShowStage
    {
        get { return _isShowStage; }
        set
        {
            _isShowStage = value;
            SetValueAndNotify("IsShowStage", value);
        }
    }

    /// <summary>
    /// Returns 0 when there is no option object. The setter does nothing at all without one, and it
    /// pushes to the sound manager only if that instance exists.
    /// </summary>
    public float MusicBackground
    {
        get
        {
            return this._userOption != null ? this._userOption.MusicBackground : 0f;
        }
        set
        {
            if (this._userOption != null)
            {
                this._userOption.MusicBackground = value;
                this.NotifyProperty("MusicBackground", this._userOption.MusicBackground);
                if (SoundManager._Instance != null)
                {
                    SoundManager._Instance.UpdateUserBGMVol(value);
                }
            }

        }
    }
    /// <summary>
    /// Same pattern as MusicBackground, but for the effect volume and the SFX channel.
    /// </summary>
    public float SoundEffect
    {
        get
        {
            return this._userOption != null ? this._userOption.SoundEffect : 0f;
        }
        set
        {
            if (this._userOption != null)
            {
                this._userOption.SoundEffect = value;
                this.NotifyProperty("SoundEffect", this._userOption.SoundEffect);
                if (SoundManager._Instance != null)
                {
                    SoundManager._Instance.UpdateUserSFXVol(value);
                }
            }
        }
    }

    /// <summary>
    /// The value lives in the user option service rather than in this dialog, so the getter always
    /// reflects the service's current state.
    /// </summary>
    public bool IsOnAttribute
    {
        get { return SF.Get<UserOptionService>().ShowAttributeRelation; }
        set
        {
            SF.Get<UserOptionService>().ShowAttributeRelation = value;
            SetValueAndNotify("IsOnAttribute", value);
        }
    }

    public bool IsOnMultyAuto
    {
        get { return SF.Get<UserOptionService>().ShowMultyAutoConfig; }
        set
        {
            SF.Get<UserOptionService>().ShowMultyAutoConfig = value;
            SetValueAndNotify("IsOnMultyAuto", value);
        }
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();
        uOption = userOptionService.GetUserOption();
        // The stored key defaults to true, so when no preference was ever saved IsLeftBtn becomes
        // false.
        IsLeftBtn = !SF.Get<UserPreferenceService>().GetBool(ConstStr.KeyIsRight, true);
        // The area panel is only prepared in the battle scene. PVP hides the stage info and skips
        // SetUpAreaData entirely.
        if (Ref.Battle() != null && SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_BATTLE)
        {
            if (Ref.Battle().model.BattleInfo == BattleType.PVP)
            {
                IsShowStage = false;
            }
            else
            {
                IsShowStage = true;
                SetUpAreaData();
            }
        }
    }
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Reads uOption, so BeforeLoad must have set it before this runs.
        BgSound = uOption.MusicBackground;
        SESound = uOption.SoundEffect;
        // A single argument is taken as whether the give-up button is enabled. Any other argument
        // count leaves the button as it is.
        if (args != null && args.Length == 1)
        {
            btnGiveBtn.interactable = (bool)args[0];
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        if (gameObject == null) { return; }
        if (Ref.Battle() != null)
        {
            Battle.Utils.ActiveObject(leftRightObj, Ref.Battle().IsUnlockLeftRight);
        }

        // An Image with no sprite draws a solid rectangle, so alpha 0 hides it until
        // OnSpriteLoaded assigns a sprite and resets the colour.
        if(BgArea != null)
        {
            if(BgArea.sprite == null)
            {
                BgArea.color = new Color(1f, 1f, 1f, 0f);
            }
        }
    }

    public override void AfterShow()
    {
        base.AfterShow();
        // Only normal battles are handled. Before the end turn, time is paused. At the end turn in
        // the battle scene, the dialog closes through the DIALOG1 callback. At the end turn
        // elsewhere, it hides with no callback. Other battle types get nothing.
        if (Ref.Battle().model.BattleInfo == BattleType.NORMAL && Ref.Battle().model.curTurn.info.type != TurnEnum.EndGame)
        {
            Ref.Battle().PauseTimeScale(true);
        }
        else if (Ref.Battle().model.BattleInfo == BattleType.NORMAL && Ref.Battle().model.curTurn.info.type == TurnEnum.EndGame && SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_BATTLE)
        {
            OnCloseDialog();
        }
        else if (Ref.Battle().model.BattleInfo == BattleType.NORMAL && Ref.Battle().model.curTurn.info.type == TurnEnum.EndGame && SceneManager.Instance.CurrentState.ContextEnum != ContextEnum.SCENE_BATTLE)
        {
            Hide();
        }
    }

    public void OnCloseDialog()
    {
        // Callers tell close and give-up apart only by this code: DIALOG1 means close, DIALOG0
        // means give up.
        DialogCallBack((int)DialogMessageEnum.DIALOG1);
    }

    public void OnGiveUp()
    {
        DialogCallBack((int)DialogMessageEnum.DIALOG0);
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
        if (gameObject == null) { return; }
        // An exact float comparison. Moving a volume from 0.5 to 0.7 and back to 0.5 leaves it
        // equal, so nothing is saved.
        if ((BgSound != uOption.MusicBackground) || (SESound != uOption.SoundEffect))
        {
            userOptionService.SaveUserOption(uOption);
        }
        // Closed by its button or the battle's back tap (not ForceHide): the time AfterShow stopped runs again.
        ResumeBattleTime();
    }

    /// <summary>
    /// Acts only while time is stopped, the battle is normal and the end turn has not been reached.
    /// This mirrors the condition under which AfterShow paused it.
    /// </summary>
    private void ResumeBattleTime()
    {
        if (Time.timeScale == 0 && Ref.Battle() != null && Ref.Battle().model.BattleInfo == BattleType.NORMAL && Ref.Battle().model.curTurn.info.type != TurnEnum.EndGame)
        {
            Ref.Battle().PauseTimeScale(false);
        }
    }

    public void OnLeftBtnClick(bool isLeft)
    {
        IsLeftBtn = isLeft;
        // DoSwitch takes the opposite flag, so choosing left passes false.
        Ref.Battle().battleUI.playerRoulette.DoSwitch(!isLeft);
    }

    public void SetUpAreaData()
    {
        if (gameObject == null) { return; }
        if (Ref.Battle() != null && Ref.Battle().model != null)
        {
            CurArea = Ref.Battle().model.Area;
            CurMasterStage = Ref.Battle().model.stage;
            // With no area, the icon, text and background keep whatever they showed before.
            if (CurArea != null)
            {
                if (CurArea.AttributeType == AttributeTypeEnum.FIRE)
                {
                    Attribute.sprite = iconAttribute[0];
                }
                else if (CurArea.AttributeType == AttributeTypeEnum.WATER)
                {
                    Attribute.sprite = iconAttribute[1];
                }
                else if (CurArea.AttributeType == AttributeTypeEnum.TREE)
                {
                    Attribute.sprite = iconAttribute[2];
                }
                else if (CurArea.AttributeType == AttributeTypeEnum.DARK)
                {
                    Attribute.sprite = iconAttribute[3];
                }
                else if (CurArea.AttributeType == AttributeTypeEnum.LIGHT)
                {
                    Attribute.sprite = iconAttribute[4];
                }
                else
                {
                    Attribute.sprite = iconAttribute[5];
                }
                // Without a stage, AreaInfo keeps its previous text, but the background still
                // loads from the area.
                if (CurMasterStage != null)
                {
                    AreaInfo.text = CurArea.Title + "\n" + CurMasterStage.Title;
                }
                LoadBgArea(CurArea.ImageId, BgArea);
            }
        }
    }

    public void LoadBgArea(string imageId, Image target)
    {
        // A null or empty id starts no load, so BgArea keeps its current sprite (transparent if
        // BeforeShow found none).
        if (!String.IsNullOrEmpty(imageId))
        {
            TextureManager.Instance.LoadResourceToSprite(imageId, delegate (Sprite sprite)
            {
                OnSpriteLoaded(target, sprite);
            });
        }
    }

    /// <summary>
    /// Runs as the completion callback of TextureManager's load, so it can arrive after the dialog
    /// has changed state.
    /// </summary>
    public void OnSpriteLoaded(Image target, Sprite sprite)
    {
        if (target != null)
        {
            // The old colour is captured before being forced to opaque white. This undoes the
            // alpha 0 set in BeforeShow, so the loaded sprite becomes visible.
            Color startColor = target.color;
            target.color = Color.white;
            target.sprite = sprite;
            // Starts a 0.01 s LeanTween value tween on this object, from the captured colour at
            // alpha 0 to the captured colour.
            LeanTween.value(this.gameObject, new Color(startColor.r, startColor.g, startColor.b, 0), startColor, 0.01f);
        }
    }

    public void OnClickAttribute(bool isOn)
    {
        IsOnAttribute = isOn;
        Ref.Battle().battleUI.UpdateIconAttribute();
    }

    public void OnClickMultyAuto(bool isOn)
    {
        IsOnMultyAuto = isOn;
        Ref.Battle().battleUI.UpdateBtnMultyAuto();
    }

    /// <summary>
    /// When GameSetting forbids it, the method returns before base.ForceHide, so the menu stays
    /// open. Any exception from the check or the resume is swallowed, so base.ForceHide still runs.
    /// </summary>
    public override void ForceHide()
    {
        try
        {
            if (GameSetting.IsCantForceHideMenuBattle())
            {
                return;
            }
            ResumeBattleTime();
        }
        catch (Exception)
        {

        }
        base.ForceHide();
    }
}
