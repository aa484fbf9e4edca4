/*
 * Sets up an awakening screen for one user monster and carries out the awakening. PassParams takes
 * the monster and an AwakeType, picks or receives a material monster, builds evolution and fusion
 * preview clones through GetEvoFusMonster, and fills three per-level preview slots. Bound UI reads
 * each value through the NotifyProperty call in its property setter. Setting UserMonsterMaterial
 * re-runs CheckNextAwake, which recomputes the reachable awake level and, once UserMonsterEvo and
 * UserMonsterFus exist, refreshes the selected level and info panel through
 * CheckCurrentSelectAwake. OnClickOk validates through AwakeService and opens a confirm dialog
 * whose callback, OnClickOKAwake, performs the awakening, queues one result action per gained
 * level and switches to the animation scene.
 */
using UnityEngine;
using System.Collections;
using Master;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using TMPro;

public class AwakeActionViewModel : SceneContext
{
    /// <summary>
    /// Monster being awakened, set from args[0] in PassParams; the handlers that read it do so
    /// without a null check, so PassParams must run with arguments before they are used.
    /// </summary>
    private AppData.UserMonster _userMonsterAwake;
    /// <summary>
    /// Monster consumed by OTHER awakening; for RARE_GACHA, PassParams sets it to the awakened
    /// monster itself. It may be null when no material was found or chosen.
    /// </summary>
    private AppData.UserMonster _userMonsterMaterial;
    private string _gold;
    public AppData.UserMonster UserMonsterAwake
    {
        set{
            _userMonsterAwake = value;
            NotifyProperty("UserMonsterAwake", _userMonsterAwake);
        }
        get => _userMonsterAwake;
    }
    public AppData.UserMonster UserMonsterMaterial
    {
        set{
            _userMonsterMaterial = value;
            NotifyProperty("UserMonsterMaterial", _userMonsterMaterial);
            // Recomputes the next-awake markers on every change, including the assignments inside
            // PassParams and the one from the change-material dialog.
            CheckNextAwake();

        }
        get => _userMonsterMaterial;
    }

    public string Gold
    {
        set{
            _gold = value;
            NotifyProperty("Gold", _gold);
        }
        get => _gold;
    }
    /// <summary>
    /// Show the over-limit before and after a RARE_GACHA awakening; PassParams passes them
    /// OverLimitLevel and OverLimitLevel - 1, for example 5 and 4.
    /// </summary>
    [SerializeField] public MonsterOverLimitController limitOld;
    [SerializeField] public MonsterOverLimitController limitNew;
    /// <summary>
    /// Set from args[1] in PassParams; only RARE_GACHA and OTHER have branches here, so any other
    /// value leaves the material, preview slots and button paths unset.
    /// </summary>
    public AwakeType AwakeType;
    [SerializeField] public GameObject OverLimitChange;
    [SerializeField] public GameObject ButtonChangeMaterial;
    [SerializeField] public GameObject MonsterMaterial;
    [SerializeField] public IconMonsterInFamily MonsterMaterialNone;

    protected override FooterButtonType ActiveFooterButton => FooterButtonType.HOME;

    /// <summary>
    /// Bound opacity: PassParams sets it to 1 for RARE_GACHA and to 0 for every other type.
    /// </summary>
    private float _alphaLevelMonsterRare;
    public float AlphaLevelMonsterRare
    {
        set
        {
            _alphaLevelMonsterRare = value;
            NotifyProperty("AlphaLevelMonsterRare", _alphaLevelMonsterRare);
        }
        get => _alphaLevelMonsterRare;
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();
        // Reads the gold cost from the awake config and shows it formatted; a missing config shows
        // the formatted value of 0.
        AppData.MonsterAwakeConfig config = SF.Get<MasterAppSettingService>().GetConfig<AppData.MonsterAwakeConfig>();
        Gold = GUIUtils.FormatNumber(config != null ? config.GoldRequire : 0);
    }

     public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // args[1] is read whenever args has at least one element, so callers pass the monster and
        // the AwakeType together.
        if (args != null && args.Length > 0)
        {
            UserMonsterAwake = (AppData.UserMonster)args[0];
            AwakeType = (AwakeType)args[1];
        }
        // The find-stage button exists only for OTHER awakening, matching OnClickMaterialStage,
        // which acts only for that type.
        ButtonFindStage.SetActive(AwakeType == AwakeType.OTHER);
        // Dims the level, max-level and over-limit display for RARE_GACHA when any one of these
        // fails: rarity 6, a nonzero over-limit, max level. For example, a rarity 6 monster at max
        // level with OverLimitLevel 0 is dimmed.
        if(AwakeType == AwakeType.RARE_GACHA && (UserMonsterAwake.Rarity != 6 || UserMonsterAwake.OverLimitLevel == 0 || !UserMonsterAwake.IsMaxLevel)){
                BlackRareGacha.SetActive(true);
                StarBlack.SetActive(true);
                // The extra over-limit shade appears only when the over-limit is above 9.
                LimitBlack.SetActive(UserMonsterAwake.OverLimitLevel > 9);
                // Keeps each colour's RGB and sets only its alpha to half; the else branch
                // restores full alpha.
                Maxlevel.color = new UnityEngine.Color(Maxlevel.color.r, Maxlevel.color.g, Maxlevel.color.b, 0.5f);
                Level.color = new UnityEngine.Color(Level.color.r, Level.color.g, Level.color.b, 0.5f);
                LimitLevel.color = new UnityEngine.Color(LimitLevel.color.r, LimitLevel.color.g, LimitLevel.color.b, 0.5f);
        } else {
                BlackRareGacha.SetActive(false);
                StarBlack.SetActive(false);
                LimitBlack.SetActive(false);
                Maxlevel.color = new UnityEngine.Color(Maxlevel.color.r, Maxlevel.color.g, Maxlevel.color.b, 1);
                Level.color = new UnityEngine.Color(Level.color.r, Level.color.g, Level.color.b, 1);
                LimitLevel.color = new UnityEngine.Color(LimitLevel.color.r, LimitLevel.color.g, LimitLevel.color.b, 1);
        }
        if(AwakeType == AwakeType.RARE_GACHA)
        {
            // The monster is its own material here, and this assignment already runs
            // CheckNextAwake; if UserMonsterEvo or UserMonsterFus is not built yet, that call only
            // updates the NextAwake markers.
            UserMonsterMaterial = UserMonsterAwake;
            limitOld.CheckMonsterOverLimitByInt(UserMonsterAwake.OverLimitLevel, false, true);
            limitNew.CheckMonsterOverLimitByInt(UserMonsterAwake.OverLimitLevel - 1, false, true);
            OverLimitChange.SetActive(true);
            ButtonChangeMaterial.SetActive(false);
            MonsterMaterial.SetActive(true);
            MonsterMaterialNone.gameObject.SetActive(false);
        }
        else if(AwakeType == AwakeType.OTHER)
        {
            // Asks AwakeService for a material by the family id and the awakened monster's Id.
            // When none is returned, the placeholder icon shows the first master monster of the
            // family, if the list has any.
            AppData.UserMonster autoMaterialMonster = SF.Get<AwakeService>().GetAutoMonsterMaterial(UserMonsterAwake.MasterMonster.FamiyId, UserMonsterAwake.Id);
            OverLimitChange.SetActive(false);
            ButtonChangeMaterial.SetActive(true);
            if(autoMaterialMonster != null)
            {
                MonsterMaterial.SetActive(true);
                MonsterMaterialNone.gameObject.SetActive(false);
            }
            else
            {
                MonsterMaterial.SetActive(false);
                MonsterMaterialNone.gameObject.SetActive(true);
                List<AppData.MasterMonster> masterMonsters = SF.Get<AwakeService>().GetAllMonsterInFamily(UserMonsterAwake.MasterMonster.FamiyId);
                if(masterMonsters != null && masterMonsters.Count > 0)
                    MonsterMaterialNone.UpdateIcon(masterMonsters[0].ThumbnailImageId, (int)masterMonsters[0].RarityType);
            }
            // Assigned after the visibility switches; a null value still triggers CheckNextAwake,
            // which then counts only the monster's own Awake.
            UserMonsterMaterial = autoMaterialMonster;
        }
        
        // Shows one preview slot per awake level the monster can reach; for example, MaxAwake() of
        // 2 shows slots 1 and 2.
        MonsterAwakeLevl1.SetActive(UserMonsterAwake.MaxAwake() >= 1);
        MonsterAwakeLevl2.SetActive(UserMonsterAwake.MaxAwake() >= 2);
        MonsterAwakeLevl3.SetActive(UserMonsterAwake.MaxAwake() >= 3);
        // Starts the selection one level above the current awake; GetEvoFusMonster below
        // recomputes it for each type and refreshes the panel.
        CurrentSelectAwake = UserMonsterAwake.Awake + 1;
        GetEvoFusMonster();

        // For rarity 6, RARE_GACHA previews clone the monster itself with a third argument of
        // OverLimitLevel minus the slot number plus Awake, so OverLimitLevel 5 with Awake 1 gives
        // 5, 4, 3. Other rarities clone UserMonsterEvo, which GetEvoFusMonster must have built,
        // and drop the Awake term, giving 4, 3, 2 for OverLimitLevel 5. OTHER awakening reuses one
        // monster in all three slots.
        if(UserMonsterAwake.Rarity == 6)
        {
            if(AwakeType == AwakeType.RARE_GACHA)
            {
                UserMonsterAwake1 = SF.Get<AwakeService>().CloneNewMonster(UserMonsterAwake, UserMonsterAwake.MonsterId, UserMonsterAwake.OverLimitLevel - 1 + UserMonsterAwake.Awake, -1);
                UserMonsterAwake2 = SF.Get<AwakeService>().CloneNewMonster(UserMonsterAwake, UserMonsterAwake.MonsterId, UserMonsterAwake.OverLimitLevel - 2 + UserMonsterAwake.Awake, -1);
                UserMonsterAwake3 = SF.Get<AwakeService>().CloneNewMonster(UserMonsterAwake, UserMonsterAwake.MonsterId, UserMonsterAwake.OverLimitLevel - 3 + UserMonsterAwake.Awake, -1);
            }
            else if(AwakeType == AwakeType.OTHER)
            {
                UserMonsterAwake1 = UserMonsterAwake;
                UserMonsterAwake2 = UserMonsterAwake;
                UserMonsterAwake3 = UserMonsterAwake;
            }
            IconMonsterAwakeInfo = UserMonsterAwake.ThumbnailImageId;
        }
        else
        {
            if(AwakeType == AwakeType.RARE_GACHA)
            {
                UserMonsterAwake1 = SF.Get<AwakeService>().CloneNewMonster(UserMonsterEvo, UserMonsterEvo.MonsterId, UserMonsterAwake.OverLimitLevel - 1, -1);
                UserMonsterAwake2 = SF.Get<AwakeService>().CloneNewMonster(UserMonsterEvo, UserMonsterEvo.MonsterId, UserMonsterAwake.OverLimitLevel - 2, -1);
                UserMonsterAwake3 = SF.Get<AwakeService>().CloneNewMonster(UserMonsterEvo, UserMonsterEvo.MonsterId, UserMonsterAwake.OverLimitLevel - 3, -1);
            }
            else if(AwakeType == AwakeType.OTHER)
            {
                UserMonsterAwake1 = UserMonsterEvo;
                UserMonsterAwake2 = UserMonsterEvo;
                UserMonsterAwake3 = UserMonsterEvo;
            }
            IconMonsterAwakeInfo = UserMonsterEvo.ThumbnailImageId;
        }
        CheckShowOverLimit();

        // Unsubscribing first keeps a single subscription when PassParams runs again on the same
        // instance.
        OnBtnHelpClick -= OnClickHelpButton;
        OnBtnHelpClick += OnClickHelpButton;
        // Exactly one of OverLimit0 and OverLimit is active, depending on whether the over-limit
        // is zero.
        OverLimit0.SetActive(UserMonsterAwake.OverLimitLevel == 0);
        OverLimit.SetActive(!(UserMonsterAwake.OverLimitLevel == 0));
        AlphaLevelMonsterRare = AwakeType == AwakeType.RARE_GACHA ? 1 : 0;
    }

    public override void AfterShow()
    {
        base.AfterShow();
        // Started by name so that BeforeHide can stop it with the string overload; the coroutine
        // also restarts itself by the same name.
        StartCoroutine("AlphaExpire");
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
        StopCoroutine("AlphaExpire");
    }
    #region OK & Detail
    /// <summary>
    /// Validates before any confirmation. RARE_GACHA sends string.Empty as the material Id; OTHER
    /// sends the material's Id, or a single space when there is none. Each known error code shows
    /// its dialog and stops. With no matching error, the confirm dialog for the type opens, and its
    /// OK callback is OnClickOKAwake, which does the processing.
    /// </summary>
    public void OnClickOk()
    {
        BusinessResult result = new BusinessResult();
        if (AwakeType == AwakeType.RARE_GACHA)
        {
            result = SF.Get<AwakeService>().ValidateForUI(UserMonsterAwake.Id, AwakeType, string.Empty);
        }
        else if (AwakeType == AwakeType.OTHER)
        {
            result = SF.Get<AwakeService>().ValidateForUI(UserMonsterAwake.Id, AwakeType, UserMonsterMaterial != null ? UserMonsterMaterial.Id : " ");
        }
        if (result.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_GOLD_AWAKE)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.RARE_AWAKE_GOLD_CONDITION_TITLE, GameDefine.RARE_AWAKE_GOLD_CONDITION_MESSAGE);
            return;
        }
        if (result.errorCode == BusinessResult.ERROR_CODE_INVALID_MONSTER_MATERIAL_TO_AWAKE)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.OTHER_MATERIAL_AWAKE_CONDITION_TITLE, GameDefine.OTHER_MATERIAL_AWAKE_CONDITION_MESSAGE);
            return;
        }
        if (result.errorCode == BusinessResult.ERROR_CODE_INVALID_USER_MONSTER_TO_AWAKE)
        {
            if (AwakeType == AwakeType.RARE_GACHA)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.RARE_AWAKE_CONDITION_TITLE, GameDefine.RARE_AWAKE_CONDITION_MESSAGE);
                return;
            }
            else if (AwakeType == AwakeType.OTHER)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.OTHER_AWAKE_CONDITION_TITLE, GameDefine.OTHER_AWAKE_CONDITION_MESSAGE);
                return;
            }
        }
        if (AwakeType == AwakeType.RARE_GACHA)
        {
            SceneManager.Instance.ShowCustomDialog(
            ContextEnum.DIALOG_AWAKE_RARE_CONFIRM,
            DialogContext.CreateCallBacks(OnClickOKAwake),
            UserMonsterAwake);
        }
        else if (AwakeType == AwakeType.OTHER)
        {
            // Checked again so OTHER never reaches the confirm dialog without a material, even
            // when ValidateForUI reported no matching error.
            if (UserMonsterMaterial == null)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.OTHER_MATERIAL_AWAKE_CONDITION_TITLE, GameDefine.OTHER_MATERIAL_AWAKE_CONDITION_MESSAGE);
                return;
            }
            // The OTHER confirm dialog receives the material first and the awakened monster
            // second.
            SceneManager.Instance.ShowCustomDialog(
                ContextEnum.DIALOG_AWAKE_OTHER_CONFIRM,
                DialogContext.CreateCallBacks(OnClickOKAwake),
                UserMonsterMaterial,
                UserMonsterAwake);
        }
    }

    /// <summary>
    /// Preview monsters for awake slots 1 to 3, filled by PassParams either with clones from
    /// AwakeService or with an existing monster.
    /// </summary>
    private AppData.UserMonster _userMonsterAwake1;
    public AppData.UserMonster UserMonsterAwake1
    {
        set{
            _userMonsterAwake1 = value;
            NotifyProperty("UserMonsterAwake1", _userMonsterAwake1);
        }
        get => _userMonsterAwake1;
    }

    private AppData.UserMonster _userMonsterAwake2;
    public AppData.UserMonster UserMonsterAwake2
    {
        set{
            _userMonsterAwake2 = value;
            NotifyProperty("UserMonsterAwake2", _userMonsterAwake2);
        }
        get => _userMonsterAwake2;
    }

    private AppData.UserMonster _userMonsterAwake3;
    public AppData.UserMonster UserMonsterAwake3
    {
        set{
            _userMonsterAwake3 = value;
            NotifyProperty("UserMonsterAwake3", _userMonsterAwake3);
        }
        get => _userMonsterAwake3;
    }
    /// <summary>
    /// Slot roots, each shown by PassParams only when MaxAwake() reaches its level.
    /// </summary>
    public GameObject MonsterAwakeLevl1;
    public GameObject MonsterAwakeLevl2;
    public GameObject MonsterAwakeLevl3;

    public GameObject TitleAwakeLevl1;
    public GameObject TitleAwakeLevl2;
    public GameObject TitleAwakeLevl3;

    private string _awakeLevel;
    public string AwakeLevel
    {
        set{
            _awakeLevel = value;
            NotifyProperty("AwakeLevel", _awakeLevel);
        }
        get => _awakeLevel;
    }
    public int _currentSelectAwake;
    /// <summary>
    /// Awake level the panel describes; each set rewrites AwakeLevel through GameDefine.AWAKE_LEVEL
    /// but leaves the slot visuals alone, so callers follow it with CheckCurrentSelectAwake.
    /// </summary>
    public int CurrentSelectAwake
    {
        set{
            _currentSelectAwake = value;
            AwakeLevel = string.Format(GameDefine.AWAKE_LEVEL, value);
        }
        get => _currentSelectAwake;
    }
    /// <summary>
    /// Rebuilt by CheckCurrentSelectAwake for the selected level; the info tab handlers push one of
    /// them into AwakeInfo.
    /// </summary>
    public AwakeInfoChange AwakeInfoChangeEvo = new AwakeInfoChange();
    public AwakeInfoChange AwakeInfoChangeFus = new AwakeInfoChange();
    public RectTransform CurrentSelectEvoOrFus;
    public GameObject Awake1;
    public GameObject Awake2;
    public GameObject Awake3;

    public GameObject BlackAwake1;
    public GameObject BlackAwake2;
    public GameObject BlackAwake3;

    public GameObject OverLimitAwake1;
    public GameObject OverLimitAwake2;
    public GameObject OverLimitAwake3;
    /// <summary>
    /// Evolution and fusion previews built by GetEvoFusMonster; each falls back to UserMonsterAwake
    /// itself when the monster has no such target.
    /// </summary>
    public AppData.UserMonster UserMonsterEvo;
    public AppData.UserMonster UserMonsterFus;
    private string _iconMonsterAwakeInfo;
    public string IconMonsterAwakeInfo
    {
        set{
            _iconMonsterAwakeInfo = value;
            NotifyProperty("IconMonsterAwakeInfo", _iconMonsterAwakeInfo);
        }
        get => _iconMonsterAwakeInfo;
    }

    public AwakeInfo AwakeInfo;
    public GameObject NextAwake1;
    public GameObject NextAwake2;
    public GameObject NextAwake3;
    public GameObject OverLimit0;
    public GameObject OverLimit;
    public GameObject BlackRareGacha;

    public GameObject StarBlack;
    public GameObject LimitBlack;
    public Image Maxlevel;

    public TextMeshProUGUI Level;

    public TextMeshProUGUI LimitLevel;

    /// <summary>
    /// For RARE_GACHA, only the marker for the next level is lit. For OTHER, the reachable level is
    /// the monster's Awake plus the material's Awake plus one, capped at MaxAwake(). With Awake 0,
    /// material Awake 1 and MaxAwake 3 it is 2, lighting markers 1 and 2. With Awake 1 and no
    /// material it is 2, lighting only marker 2.
    /// </summary>
    public void CheckNextAwake()
    {
        if(AwakeType == AwakeType.RARE_GACHA)
        {
            NextAwake1.SetActive(UserMonsterAwake.Awake + 1 == 1);
            NextAwake2.SetActive(UserMonsterAwake.Awake + 1 == 2);
            NextAwake3.SetActive(UserMonsterAwake.Awake + 1 == 3);
        }
        else if(AwakeType == AwakeType.OTHER)
        {
            int pointIn = UserMonsterMaterial != null ? UserMonsterAwake.Awake + UserMonsterMaterial.Awake + 1 : UserMonsterAwake.Awake + 1;
            pointIn = pointIn > UserMonsterAwake.MaxAwake() ? UserMonsterAwake.MaxAwake() : pointIn;
            NextAwake1.SetActive(UserMonsterAwake.Awake == 0 && pointIn >= 1);
            NextAwake2.SetActive(UserMonsterAwake.Awake < 2 && pointIn >= 2);
            NextAwake3.SetActive(pointIn >= 3);
        }

        // The selection and info panel need both previews, so before GetEvoFusMonster has built
        // them, only the markers change.
        if(UserMonsterEvo != null && UserMonsterFus != null)
        {
            if(AwakeType == AwakeType.RARE_GACHA)
            {
                CurrentSelectAwake = UserMonsterAwake.Awake + 1;
            }
            else if(AwakeType == AwakeType.OTHER)
            {
                int currentAwake = UserMonsterMaterial != null ? UserMonsterAwake.Awake + UserMonsterMaterial.Awake + 1 : UserMonsterAwake.Awake + 1;
                currentAwake = currentAwake > UserMonsterAwake.MaxAwake() ? UserMonsterAwake.MaxAwake() : currentAwake;
                CurrentSelectAwake = currentAwake;
            }
            CheckCurrentSelectAwake();
        }
    }

    /// <summary>
    /// Moves the tab marker under the evolution tab and shows that path's changes; OnClickFusInfo
    /// does the same for the fusion tab at another x offset.
    /// </summary>
    public void OnClickEvoInfo()
    {
        CurrentSelectEvoOrFus.anchoredPosition3D = new Vector3(23f, 146.1f, 0);
        AwakeInfo.UpdateData(AwakeInfoChangeEvo);
    }
    public void OnClickFusInfo()
    {
        CurrentSelectEvoOrFus.anchoredPosition3D = new Vector3(139.5f, 146.1f, 0);
        AwakeInfo.UpdateData(AwakeInfoChangeFus);
    }
    /// <summary>
    /// A tap on the already selected level returns early, so the panel is not rebuilt.
    /// </summary>
    public void OnClickAwakeLevel(int level)
    {
        if(CurrentSelectAwake == level)
        {
            return;
        }
        CurrentSelectAwake = level;
        CheckCurrentSelectAwake();
    }

    /// <summary>
    /// Highlights the selected slot, darkens the other two, rebuilds both info changes and picks a
    /// tab. The fusion tab wins when fusion changes something and either the fusion preview keeps
    /// the awakened monster's MonsterId or evolution changes nothing. This test applies to rarity 6
    /// or to monsters with a fusion or transform-fusion target. Fusion also wins when neither path
    /// changes anything and the fusion preview keeps the same MonsterId; otherwise evolution is
    /// shown.
    /// </summary>
    public void CheckCurrentSelectAwake()
    {
        Awake1.SetActive(CurrentSelectAwake == 1);
        Awake2.SetActive(CurrentSelectAwake == 2);
        Awake3.SetActive(CurrentSelectAwake == 3);

        TitleAwakeLevl1.SetActive(CurrentSelectAwake == 1);
        TitleAwakeLevl2.SetActive(CurrentSelectAwake == 2);
        TitleAwakeLevl3.SetActive(CurrentSelectAwake == 3);

        BlackAwake1.SetActive(CurrentSelectAwake != 1);
        BlackAwake2.SetActive(CurrentSelectAwake != 2);
        BlackAwake3.SetActive(CurrentSelectAwake != 3);

        AwakeInfoChangeEvo = new AwakeInfoChange(UserMonsterEvo, CurrentSelectAwake);
        AwakeInfoChangeFus = new AwakeInfoChange(UserMonsterFus, CurrentSelectAwake);
        if(UserMonsterAwake.Rarity == 6 && AwakeInfoChangeFus.IsHaveChangeAfterAwake())
        {
            if(UserMonsterAwake.MonsterId == UserMonsterFus.MonsterId || !AwakeInfoChangeEvo.IsHaveChangeAfterAwake())
            {
                OnClickFusInfo();
                return;
            }
        }
        else if(UserMonsterAwake.MonsterFusionReceive != null || UserMonsterAwake.MonsterTransformFusionReceive != null)
        {
            if(AwakeInfoChangeFus.IsHaveChangeAfterAwake())
            {
                if(UserMonsterAwake.MonsterId == UserMonsterFus.MonsterId || !AwakeInfoChangeEvo.IsHaveChangeAfterAwake())
                {
                    OnClickFusInfo();
                    return;
                }
            }
        }
        if(!AwakeInfoChangeEvo.IsHaveChangeAfterAwake() && !AwakeInfoChangeFus.IsHaveChangeAfterAwake() && UserMonsterAwake.MonsterId == UserMonsterFus.MonsterId)
        {
            OnClickFusInfo();
            return;
        }
        OnClickEvoInfo();
    }

    /// <summary>
    /// Clones the awakened monster into its evolution target, preferring MonsterEvoReceive over
    /// MonsterTransformEvoReceive, and into its fusion target the same way; without a target, the
    /// monster itself is used. The selection is then set by the same rule as CheckNextAwake and the
    /// panel refreshed.
    /// </summary>
    public void GetEvoFusMonster()
    {
        if(UserMonsterAwake.MonsterEvoReceive != null)
        {
            UserMonsterEvo = SF.Get<AwakeService>().CloneNewMonster(UserMonsterAwake, UserMonsterAwake.MonsterEvoReceive.Id);
        }
        else if(UserMonsterAwake.MonsterTransformEvoReceive != null)
        {
            UserMonsterEvo = SF.Get<AwakeService>().CloneNewMonster(UserMonsterAwake, UserMonsterAwake.MonsterTransformEvoReceive.Id);
        }
        else
        {
            UserMonsterEvo = UserMonsterAwake;
        }

        if(UserMonsterAwake.MonsterFusionReceive != null)
        {
            UserMonsterFus = SF.Get<AwakeService>().CloneNewMonster(UserMonsterAwake, UserMonsterAwake.MonsterFusionReceive.Id);
        }
        else if(UserMonsterAwake.MonsterTransformFusionReceive != null)
        {
            UserMonsterFus = SF.Get<AwakeService>().CloneNewMonster(UserMonsterAwake, UserMonsterAwake.MonsterTransformFusionReceive.Id);
        }
        else
        {
            UserMonsterFus = UserMonsterAwake;
        }
     
        // Swaps the previews when the fusion one has the lower numeric master Id and differs from
        // the current monster, so fusion 1200 and evolution 1350 become evolution 1200 and fusion
        // 1350. int.Parse throws FormatException if either Id is not an integer string.
        if(int.Parse(UserMonsterFus.MasterMonster.Id) < int.Parse(UserMonsterEvo.MasterMonster.Id) && UserMonsterFus.MonsterId != UserMonsterAwake.MonsterId)
        {
            AppData.UserMonster userMonsterTmp = UserMonsterFus;
            UserMonsterFus = UserMonsterEvo;
            UserMonsterEvo = userMonsterTmp;
        }

        // Recomputed here because the material may already be set when this runs, for example by
        // the RARE_GACHA assignment in PassParams.
        if(AwakeType == AwakeType.RARE_GACHA)
        {
            CurrentSelectAwake = UserMonsterAwake.Awake + 1;
        }
        else if(AwakeType == AwakeType.OTHER)
        {
            int currentAwake = UserMonsterMaterial != null ? UserMonsterAwake.Awake + UserMonsterMaterial.Awake + 1 : UserMonsterAwake.Awake + 1;
            currentAwake = currentAwake > UserMonsterAwake.MaxAwake() ? UserMonsterAwake.MaxAwake() : currentAwake;
            CurrentSelectAwake = currentAwake;
        }
        CheckCurrentSelectAwake();
    }
    /// <summary>
    /// RARE_GACHA shows the over-limit badge only on slots above the current Awake, so Awake 1
    /// shows slots 2 and 3; OTHER shows it on all three.
    /// </summary>
    public void CheckShowOverLimit()
    {
        if(AwakeType == AwakeType.RARE_GACHA)
        {
            OverLimitAwake1.SetActive(UserMonsterAwake.Awake < 1);
            OverLimitAwake2.SetActive(UserMonsterAwake.Awake < 2);
            OverLimitAwake3.SetActive(UserMonsterAwake.Awake < 3);
        }
        else if(AwakeType == AwakeType.OTHER)
        {
            OverLimitAwake1.SetActive(true);
            OverLimitAwake2.SetActive(true);
            OverLimitAwake3.SetActive(true);
        }
    }
    /// <summary>
    /// Records Awake before processing so that the gained levels can be counted from the reloaded
    /// monster. On success, it queues one AwakeResultAction per gained level in ascending order
    /// with that level's active skill; Awake 0 to 2 queues level 1, then level 2. It then sets the
    /// return flag and switches to the awakening animation scene. Failures show the same dialogs as
    /// OnClickOk.
    /// </summary>
    public void OnClickOKAwake(params object[] args){
        BusinessResult result = new BusinessResult();
        int beforeAwake = UserMonsterAwake.Awake;
        if (AwakeType == AwakeType.RARE_GACHA)
        {
            result = SF.Get<AwakeService>().ProcessAwakeMonster(UserMonsterAwake.Id, AwakeType, string.Empty);
        }
        else if (AwakeType == AwakeType.OTHER)
        {
            result = SF.Get<AwakeService>().ProcessAwakeMonster(UserMonsterAwake.Id, AwakeType, UserMonsterMaterial != null ? UserMonsterMaterial.Id : " ");
        }
        if (result.result == BusinessResult.SUCCESS)
        {
            // Reads the stored monster again by Id to get its Awake after processing; if it is not
            // found, the screen stays as it is.
            AppData.UserMonster userMonster = SF.Get<MonsterService>().FindById(UserMonsterAwake.Id);
            if (userMonster != null)
            {
                int afterAwake = userMonster.Awake;
                if (beforeAwake < afterAwake)
                {
                    while (beforeAwake != afterAwake)
                    {
                        beforeAwake++;
                        CommonLogicManager.Instance.CreateAction(new AwakeResultAction(beforeAwake, SF.Get<AwakeService>().ActiveSkill(userMonster, beforeAwake)));
                    }
                }
                CommonLogicManager.Instance.IsBackToAwakeInResult = true;
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ANIMATION_AWAKE, userMonster);
            }
        }
        else if (result.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_GOLD_AWAKE)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.RARE_AWAKE_GOLD_CONDITION_TITLE, GameDefine.RARE_AWAKE_GOLD_CONDITION_MESSAGE);
        }
        else if (result.errorCode == BusinessResult.ERROR_CODE_INVALID_MONSTER_MATERIAL_TO_AWAKE)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.OTHER_MATERIAL_AWAKE_CONDITION_TITLE, GameDefine.OTHER_MATERIAL_AWAKE_CONDITION_MESSAGE);
        }
        else if (result.errorCode == BusinessResult.ERROR_CODE_INVALID_USER_MONSTER_TO_AWAKE)
        {
            if (AwakeType == AwakeType.RARE_GACHA)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.RARE_AWAKE_CONDITION_TITLE, GameDefine.RARE_AWAKE_CONDITION_MESSAGE);
            }
            else if (AwakeType == AwakeType.OTHER)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.OTHER_AWAKE_CONDITION_TITLE, GameDefine.OTHER_AWAKE_CONDITION_MESSAGE);
            }
        }
    }
    /// <summary>
    /// The change-material dialog receives the awakened monster and the current material, which may
    /// be null; its OK callback replaces the material.
    /// </summary>
    public void OnClickChangMaterial()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_AWAKE_CHANGE_MATERIAL, DialogContext.CreateCallBacks(OnClickOKChangeMaterial), UserMonsterAwake, UserMonsterMaterial);
    }

    /// <summary>
    /// Accepts only a callback with exactly one argument; the UserMonsterMaterial setter then
    /// refreshes the markers and the selection.
    /// </summary>
    public void OnClickOKChangeMaterial(params object[] args)
    {
        if (args != null && args.Length == 1)
        {
            UserMonsterMaterial = (AppData.UserMonster)args[0];
        }
    }
    #endregion

    #region Action Help

    /// <summary>
    /// Builds the help page address from the server URL, the awake help id and the shared web
    /// parameters, and opens it in the web view dialog.
    /// </summary>
    public void OnClickHelpButton()
    {
        string dataUrl = string.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, GameDefine.HELP_AWAKE_CONFIRM, SettingHelper.WebParam());
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpAwakeConfirm, dataUrl);
    }
    #endregion

    #region Action Stage
    /// <summary>
    /// Shown by PassParams only for OTHER awakening.
    /// </summary>
    public GameObject ButtonFindStage;
    private float _alPhaBadge;
    /// <summary>
    /// Opacity of the pulsing badge, driven by AlphaExpire through UpdateAlPhaBadge.
    /// </summary>
    public float AlPhaBadge
    {
        set
        {
            _alPhaBadge = value;
            NotifyProperty("AlPhaBadge", value);
        }
        get => _alPhaBadge;
    }

    private void UpdateAlPhaBadge(float val)
    {
        AlPhaBadge = val;
    }

    /// <summary>
    /// One cycle fades the badge in over 0.6 s, waits 1.3 s, fades it out over 0.6 s, waits 0.5 s
    /// and starts a fresh run by name. A cycle therefore lasts 1.8 s and repeats until BeforeHide
    /// stops it.
    /// </summary>
    IEnumerator AlphaExpire()
    {
        LeanTween.value(this.gameObject, 0f, 1f, 0.6f).setOnUpdate(UpdateAlPhaBadge);
        yield return new WaitForSeconds(1.3f);
        LeanTween.value(this.gameObject, 1f, 0f, 0.6f).setOnUpdate(UpdateAlPhaBadge);
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("AlphaExpire");
    }

    /// <summary>
    /// Opens the material detail dialog for the monster's master data; for RARE_GACHA the tap does
    /// nothing.
    /// </summary>
    public void OnClickMaterialStage()
    {
       if(AwakeType == AwakeType.OTHER)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MATERIAL_DETAIL, null, true, UserMonsterAwake.MasterMonster, true);
        }
    }
    #endregion

    #region Show Detail

    /// <summary>
    /// A hold switches to the detail scene for the monster being awakened.
    /// </summary>
    public void OnHoldMonsterAwake()
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, UserMonsterAwake);
    }

    #endregion

}
