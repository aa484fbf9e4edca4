/*
 * A scene that shows one monster's detail page, either with its real stats or with "???"
 * placeholders. PassParams reads up to three arguments: the UserMonster, a status that picks real
 * values (Apart) or placeholders (any other value), and an optional third argument that shows the
 * find button. BeforeShow applies the chart option, moves the portrait back to its small anchor,
 * starts a coroutine that builds the skill roulette and finally marks the scene ready, and loads
 * the Spine skeleton asynchronously. AfterShow fades the skeleton in. AfterHide hides it and
 * releases its asset unless a team monster uses it. A zoom coroutine moves the portrait between
 * two anchor transforms, and the back flag cuts short the follow-up moves and alpha writes.
 */
using Battle;
using UnityEngine;
using Foundation.Databinding.Model;
using System.Collections;
using System.Collections.Generic;
using AppData;

public class MonsterHiddenDetailsController : SceneContext
{
    public GameObject ChartInfo;
    public ImageMeshControl imageMeshControl;
    public ScrollviewController scrollView;
    public ObservableCollection<AppData.MasterPassiveEffect> listEffectSkillTolerance = new ObservableCollection<AppData.MasterPassiveEffect>();

    /// <summary>
    /// The portrait that ActionZoom and the show/hide resets move between the smallImage and
    /// largImage anchors.
    /// </summary>
    public GameObject characterAnimaiton;
    public Transform smallImage;
    public Transform largImage;
    public MonsterDetailRoulette roulette;
    public OnClickButtonBack backbutton;
    /// <summary>
    /// Set by onClickBack and reset in PassParams. While it is true, UpdateAlphaMD stops writing
    /// alpha and ActionZoom skips its final moves.
    /// </summary>
    public bool isBack;
    public GameObject MonsterIdle;
    Character character;
    /// <summary>
    /// Cleared on every PassParams and AfterHide. ShowSkill passes it to the dialog and then sets
    /// it, so the first skill dialog after entering gets false and later ones get true.
    /// </summary>
    private bool isCurrentMonster;

    /// <summary>
    /// Guard that stops ButtonZoom from starting a second ActionZoom while one is running.
    /// </summary>
    private bool isActionZoom;
    public bool IsZoom
    {
        get
        {
            return this._isZoom;
        }
        set
        {
            this._isZoom = value;
            this.NotifyProperty("IsZoom", value);
        }
    }

    UserOptionService _userOptionService = SF.Get<UserOptionService>();

    private AppData.UserMonster userMonster;
    bool _isShowAll;
    bool _isShowFindBtn;

    private const string tempText = "???";

    private bool _isZoom;
    /// <summary>
    /// False from PassParams until LoadAnimationAndRoullte has finished building the roulette.
    /// </summary>
    bool _isReadyShow = false;

    public override bool IsReadyShow
    {
        get
        {
            return _isReadyShow;
        }
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();
        FixSortingOrder(2);
    }
    
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        // Per-visit flags are reset before the arguments are read, so state from the previous
        // monster does not carry over.
        _isReadyShow = false;
        isBack = false;
        isCurrentMonster = false;
        IsShowFindBtn = false;
        // With null or empty arguments, UserMonster and every text field keep their previous
        // values.
        if (args != null && args.Length > 0)
        {
            UserMonster = args[0] as AppData.UserMonster;

            // Refilled on each entry with the passive effects that are STATE_TOLERANCE, have a
            // StatusType other than NONE and have no conditions. A monster without a passive skill
            // leaves the list empty.
            listEffectSkillTolerance.Clear();
            if (UserMonster.PassiveSkill != null  && userMonster.PassiveSkill.ListMasterPassiveEffect.Count > 0)
            {
                foreach (var item in userMonster.PassiveSkill.ListMasterPassiveEffect)
                {
                    if (item.EffectType == PassiveEffectTypeEnum.STATE_TOLERANCE && item.StatusType != StatusTypeEnum.NONE && item.ConditionList.Count == 0)
                    {
                        listEffectSkillTolerance.Add(item);
                    }
                }
            }

            if (args.Length > 1)
            {
                // The comparison goes through ToString, so the argument may be the enum value or
                // the string "Apart".
                if (args[1].ToString() == HiddenDetailsStatus.Apart.ToString())
                {
                    IsShowAll = false;
                    MaxLevel =  UserMonster.MaxLevel.ToString();
                    CurLevel = UserMonster.Level.ToString();
                    Hp = UserMonster.HP.ToString();
                    Atk = UserMonster.ATK.ToString();
                    Def = UserMonster.DEF.ToString();
                    Speed = UserMonster.SPEED.ToString();
                    PassiveName = UserMonster.PassiveSkillName;
                    PassiveDes = UserMonster.PassiveSkillDescription;
                    SpecialName = UserMonster.SpecialSkillName;
                    SpecialDes = UserMonster.SpecialSkillDescription;
                    MonsterClass = UserMonster.ClassName;
                    Description = UserMonster.DescriptionMonster;
                    // The prefix is a TextMeshPro inline sprite tag shown before the turn
                    // condition.
                    TurnSpecial = "<sprite=8>"+ UserMonster.SpecialSkill.SpecialSkillTurnCondition;
                }
                else
                {
                    IsShowAll = true;
                    MaxLevel =  tempText;
                    CurLevel = tempText;
                    Hp = tempText;
                    Atk = tempText ;
                    Def = tempText;
                    Speed = tempText ;
                    PassiveDes = tempText;
                    PassiveName =tempText;
                    SpecialDes = tempText;
                    SpecialName = tempText;
                    MonsterClass = tempText;
                    // The newlines and tab only position the placeholder inside the description
                    // box.
                    Description = "\n\n\n\t         ???";
                    TurnSpecial = "<sprite=8>?";
                }
            }

            // The third argument's value is never read; its presence alone shows the find button.
            if (args.Length > 2)
            {
                IsShowFindBtn = true;
            }
        }
    }
    
    /// <summary>
    /// Builds a Character with one Skill per master active skill, yielding a frame after each. It
    /// then hands the character to the roulette and marks the scene ready.
    /// </summary>
    IEnumerator LoadAnimationAndRoullte()
    {
        character = new Character();
        character.activeSkills = new List<Skill>();
        // Hidden while the roulette is rebuilt; AfterShow turns it back on.
        roulette.gameObject.SetActive(false);
        for (int i = 0; i < UserMonster.MasterActiveSkills.Count; i++)
        {
            Skill skill = new Skill();
            skill.masterSkill = UserMonster.MasterActiveSkills[i];
            skill.attribute =  UserMonster.MasterActiveSkills[i].AttributeType; 
            // Integer division shares 24 points among the skills: 3 skills get 8 each, while 5
            // skills get 4 each, which drops 4 points. With no skills the loop never runs, so
            // nothing divides by zero.
            skill.numPoint =  24/UserMonster.MasterActiveSkills.Count;
            character.activeSkills.Add(skill);
            yield return null;
        }

        roulette.charater = character;
        roulette.SetupSkills();
        // One more frame passes after SetupSkills before IsReadyShow turns true.
        yield return null;
        _isReadyShow = true;

    } 

    public override void BeforeShow()
    {
        base.BeforeShow();
        BeforeShowDetail();
    }

    public void BeforeShowDetail()
    {
        base.BeforeShow();
        // Escape is routed to BackClick while the scene is shown; BeforeHide removes the handler.
        BaseRealScene.Instance.OnEscape += BackClick;
        IsZoom = false;
        AppData.UserOption userOption = _userOptionService.GetUserOption();
        ChartInfo.SetActive(userOption.IsShowChart);
        imageMeshControl.IsShowEffort = userOption.IsShowChart;
        imageMeshControl.Reload();

        // Puts the portrait back at the small anchor, for example after leaving while zoomed, and
        // copies its scale as well.
        if (characterAnimaiton.transform.position != smallImage.position)
        {
            characterAnimaiton.transform.position = smallImage.position;
            characterAnimaiton.transform.localScale = smallImage.localScale;
        }
        StartCoroutine("LoadAnimationAndRoullte");

        // When the asset arrives, it is assigned and reset, given the Spine/Skeleton shader, and
        // its "customshadow" slot is cleared. The skeleton is then slid to its resting position at
        // unit scale. A null asset leaves the previous skeleton in place.
        AssetBundleManager.Instance.LoadSkeleton(userMonster.MasterMonster.AnimationId, (skeletonAsset) =>
        {
            if (skeletonAsset != null)
            {
                MonsterIdle.GetComponent<SkeletonAnimation>().skeletonDataAsset = skeletonAsset;
                MonsterIdle.GetComponent<SkeletonAnimation>().Reset();
                MonsterIdle.GetComponent<SkeletonAnimation>().customShaderName = "Spine/Skeleton";
                var shadow = MonsterIdle.GetComponent<SkeletonAnimation>().Skeleton.FindSlot("customshadow");
                if (shadow != null)
                    shadow.Attachment = null;
                CalcPos();
                MonsterIdle.transform.localScale = Vector3.one;
            }
        },true);

        // An odd CurrentPage, for example 1, triggers one ScrollMoveLeft before the page is shown.
        if (scrollView.CurrentPage % 2 == 1)
        {
            scrollView.ScrollMoveLeft();
        }
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
        BaseRealScene.Instance.OnEscape -= BackClick;
    }

    public override void AfterHide()
    {
        base.AfterHide();
        // The skeleton stays invisible until AfterShow enables the renderer again and fades it in.
        MonsterIdle.GetComponent<MeshRenderer>().enabled = false;

        // The cached skeleton is released by AnimationId only when the team service does not
        // report that id as used by a team monster.
        if(UserMonster != null && !SF.Get<TeamService>().isMonsterInTeam(UserMonster.MasterMonster.AnimationId))
        {
            AssetBundleManager.Instance.clearSkeletonMonster(UserMonster.MasterMonster.AnimationId);
        }

        if (characterAnimaiton.transform.position != smallImage.position)
        {
            characterAnimaiton.transform.position = smallImage.position;
            characterAnimaiton.transform.localScale = smallImage.localScale;
        }

        isCurrentMonster = false;
    }

    public override void AfterShow()
    {
        base.AfterShow();
        roulette.gameObject.SetActive(true);
        if (MonsterIdle != null)
        {
            MonsterIdle.GetComponent<MeshRenderer>().enabled = true;
            // Fades the skeleton from fully transparent to opaque over the shared transition time.
            AlphaMonsterAt(MonsterIdle, 0, 1, GameDefine.TRANSITION_TIME);
        }
    }

    /// <summary>
    /// Does nothing until a skeleton asset is loaded. When fading from 0, alpha is set to 0 first,
    /// so the skeleton starts hidden instead of at its old alpha until the first tween update.
    /// </summary>
    void AlphaMonsterAt(GameObject go, float from, float to, float time)
    {
        var monsterIdle = go.GetComponent<SkeletonAnimation>();
        if (monsterIdle.skeletonDataAsset != null)
        {
            if (from == 0)
            {
                monsterIdle.skeleton.A = 0;
            }
            LeanTween.value(go, from, to, time).setOnUpdate(UpdateAlphaMD);
        }
    }

    /// <summary>
    /// Alpha updates stop once back has been pressed, even if the tween keeps running.
    /// </summary>
    void UpdateAlphaMD(float val)
    {
        if (!isBack && MonsterIdle != null)
        {
            MonsterIdle.GetComponent<SkeletonAnimation>().skeleton.A = val;
        }
    }

    public void ShowSkill()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MONSTER_ACTIVE_SKILL, null,UserMonster, false, isCurrentMonster);
        isCurrentMonster = true;
    }

    public void ButtonZoom()
    {
        if (!isActionZoom && MonsterIdle != null)
        {
            StartCoroutine("ActionZoom");
        }
    }

    /// <summary>
    /// Zooming in sets IsZoom at once and moves the portrait to the large anchor over 0.5 s while
    /// nudging the skeleton. Unless back was pressed, it then recentres the skeleton over 0.2 s.
    /// Zooming out returns the portrait to the small anchor, offsets the skeleton, settles it
    /// through CalcPos, and clears IsZoom only at the end. Both branches release isActionZoom when
    /// done.
    /// </summary>
    IEnumerator ActionZoom()
    {
        isActionZoom = true;
        if (!IsZoom)
        {
            IsZoom = true;
            LeanTween.moveLocal(MonsterIdle, new Vector3(0.05f, -0.1f, 0), 0.5f);

            LeanTween.scale(characterAnimaiton, largImage.localScale, 0.5f);
            LeanTween.moveLocal(characterAnimaiton, largImage.localPosition, 0.5f);
            yield return new WaitForSeconds(0.5f);
            if (!isBack)
            {
                LeanTween.moveLocal(MonsterIdle, Vector3.zero, 0.2f);
                yield return new WaitForSeconds(0.2f);
            }
        }
        else
        {
            LeanTween.scale(characterAnimaiton, smallImage.localScale, 0.5f);
            LeanTween.moveLocal(characterAnimaiton, smallImage.localPosition, 0.5f);
            LeanTween.moveLocal(MonsterIdle, new Vector3(-1.85f, 0.1f, 0), 0.5f);
            yield return new WaitForSeconds(0.5f);
            if (!isBack)
            {
                CalcPos();
                yield return new WaitForSeconds(0.2f);
            }
            IsZoom = false;
        }
        isActionZoom = false;
    }

    /// <summary>
    /// The resting skeleton position, shared by the skeleton-load callback and the zoom-out path.
    /// </summary>
    void CalcPos()
    {
        if (MonsterIdle != null)
        {
            LeanTween.moveLocal(MonsterIdle, new Vector3(-1.8f, 0, 0), 0.2f);
        }
    }

    /// <summary>
    /// Escape only navigates back while the scene is fully shown, so presses during a transition
    /// are ignored.
    /// </summary>
    void BackClick()
    {
        if (Status == ContextStatus.SHOW)
        {
            SceneManager.Instance.SwitchBackState();
        }
    }

    /// <summary>
    /// Only raises the flag that halts the alpha and zoom follow-ups; it does not navigate.
    /// </summary>
    public void onClickBack()
    {
        isBack = true;
    }

    public void OnShowMonsterArea()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MATERIAL_DETAIL, null, true, userMonster.MasterMonster);
    }

    /// <summary>
    /// Header and footer modules are hidden while this scene is shown.
    /// </summary>
    public override List<ContextEnum> HideModules()
    {
        return new List<ContextEnum>() { ContextEnum.MODULE_HEADER,ContextEnum.MODULE_FOOTER };
    }

    /// <summary>
    /// PassParams compares the status argument against these names as strings.
    /// </summary>
    public enum HiddenDetailsStatus
    {
        Apart,
        All
    }

    public bool IsShowAll
    {
        get
        {
            return this._isShowAll;
        }
        set
        {
            this._isShowAll = value;
            this.NotifyProperty("IsShowAll", value);
        }
    }

    public bool IsShowFindBtn
    {
        get
        {
            return this._isShowFindBtn;
        }
        set
        {
            this._isShowFindBtn = value;
            this.NotifyProperty("IsShowFindBtn", value);
        }
    }

    /// <summary>
    /// These stay empty until a PassParams call with a status argument fills them.
    /// </summary>
    private string _curLevel = string.Empty;
    private string _maxLevel = string.Empty;
    private string _hp = string.Empty;
    private string _def = string.Empty;
    private string _atk = string.Empty;
    private string _speed = string.Empty;
    private string _monsterClass = string.Empty;
    private string _description = string.Empty;
    private string _passiveName = string.Empty;
    private string _passiveDes = string.Empty;
    private string _specialName = string.Empty;
    private string _turnSpecial = string.Empty;
    private string _specialDes = string.Empty;

    public string CurLevel
    {
        get
        {
            return this._curLevel;
        }
        set
        {
            this._curLevel = value;
            this.NotifyProperty("CurLevel", value);
        }
    }

    public string MaxLevel
    {
        get
        {
            return this._maxLevel;
        }
        set
        {
            this._maxLevel = value;
            this.NotifyProperty("MaxLevel", value);
        }
    }

    public string Hp
    {
        get
        {
            return this._hp;
        }
        set
        {
            this._hp = value;
            this.NotifyProperty("Hp", value);
        }
    }


    public string Def
    {
        get
        {
            return this._def;
        }
        set
        {
            this._def = value;
            this.NotifyProperty("Def", value);
        }
    }

    public string Atk
    {
        get
        {
            return this._atk;
        }
        set
        {
            this._atk = value;
            this.NotifyProperty("Atk", value);
        }
    }

    public string Speed
    {
        get
        {
            return this._speed;
        }
        set
        {
            this._speed = value;
            this.NotifyProperty("Speed", value);
        }
    }

    public string MonsterClass
    {
        get
        {
            return this._monsterClass;
        }
        set
        {
            this._monsterClass = value;
            this.NotifyProperty("MonsterClass", value);
        }
    }

    public string Description
    {
        get
        {
            return this._description;
        }
        set
        {
            this._description = value;
            this.NotifyProperty("Description", value);
        }
    }

    public AppData.UserMonster UserMonster
    {
        get
        {
            return this.userMonster;
        }
        set
        {
            this.userMonster = value;
            this.NotifyProperty("UserMonster", value);
        }
    }

    public string PassiveName
    {
        get
        {
            return this._passiveName;
        }
        set
        {
            this._passiveName = value;
            this.NotifyProperty("PassiveName", value);
        }
    }

    public string PassiveDes
    {
        get
        {
            return this._passiveDes;
        }
        set
        {
            this._passiveDes = value;
            this.NotifyProperty("PassiveDes", value);
        }
    }

    public string SpecialName
    {
        get
        {
            return this._specialName;
        }
        set
        {
            this._specialName = value;
            this.NotifyProperty("SpecialName", value);
        }
    }

    public string TurnSpecial
    {
        get
        {
            return this._turnSpecial;
        }
        set
        {
            this._turnSpecial = value;
            this.NotifyProperty("TurnSpecial", value);
        }
    }

    public string SpecialDes
    {
        get
        {
            return this._specialDes;
        }
        set
        {
            this._specialDes = value;
            this.NotifyProperty("SpecialDes", value);
        }
    }

    /// <summary>
    /// The footer marks the MONSTER button, the same as the monster box scene.
    /// </summary>
    protected override FooterButtonType ActiveFooterButton { get { return FooterButtonType.MONSTER; } }
}
