/*
 * Sets up the page scene: Awake builds the header, footer, top header, loading and background
 * objects, registers the scene with SceneManager and checks for work to resume. Resumption goes
 * through SceneManager.OnSwitchStateAction. A monster with unlocked skills queues a switch to the
 * strengthen-result scene. An unfinished diamond purchase instead stores its package and
 * transaction in CommonLogicManager and subscribes a handler. Each handler sets
 * OnSwitchStateAction to null before acting, so it fires on one scene switch and removes any other
 * subscriber too. The screen clicker lets a tap return to the previous state.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class MyPageRealScene : BaseRealScene {

    public EventSystem EventControl;

    public GameObject HeaderParent;
    public GameObject FooterParent;
    public GameObject LoadingParent;
    public GameObject TopHeaderParent;
    public GameObject ScreenClicker;

    private GameObject _bgScene;

    public ModuleFlyChatViewModel FlyController;

    public GameObject BgScene
    {
        get{ return _bgScene; }
    }

    public override void EscapeInternal() {
    }

    protected override void Awake()
    {
        base.Awake();
        // set common module
        InitCommonModule();

        // assign scene to scene manager
        SceneManager.Instance.MyPageRealScene = this;

        // Marks the scene switch that led here as finished, now that this scene is awake.
        SceneManager.Instance.IsInSwitchSceneProcess = false;
        CommonLogicManager.Instance.ShowNextMission = true;

        //wait for switch scene to other from mypage
        CheckResumeMission2();
        // StartCoroutine runs CheckResumePurchase up to its single yield at once, so all of its
        // receipt checks finish inside Awake.
        StartCoroutine(CheckResumePurchase());
        MultiGuildService._Instance.CheckGuildAndConnect(true);
        SF.Get<InfoWSResultService>().Run();
        UILoading.Show(true);
    }

    public override void Preload()
    {
        base.Preload();
        // Only after the tutorial is finished does it ask SceneManager for the monster box scene
        // reference in the forward position.
        if (TutorialManager.IsFinishTutorial){
            SceneManager.Instance.GetRef(ContextEnum.SCENE_MONSTER_BOX, null, RefContextPositon.FORWARD);
        }
    }
    /// <summary>
    /// Picks which mission gates the skill-unlock check. Without push mission v2 it is MISSION_2 in
    /// any status other than the enum default. With v2 it is the first of MISSION_VER2_2, _10 and
    /// _13 found viewed or completed, and later missions are looked up only when earlier ones fail.
    /// </summary>
    public void CheckResumeMission2(){
        if (!VersionControl.IsApplyPushMissionV2){
            AppData.UserMission mission2 = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_2);
            if (mission2 != null && mission2.StatusType != default(MissionStatusTypeEnum))
            {
                CheckMonsterGetSkill();
            }   
        }else{
            AppData.UserMission missionVer2Id2 = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_2);
            if (missionVer2Id2 != null && (missionVer2Id2.StatusType == MissionStatusTypeEnum.VIEWED || missionVer2Id2.StatusType == MissionStatusTypeEnum.COMPLETED))
            {
                CheckMonsterGetSkill();
            }
            else
            {
                missionVer2Id2 = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_10);
                if (missionVer2Id2 != null && (missionVer2Id2.StatusType == MissionStatusTypeEnum.VIEWED || missionVer2Id2.StatusType == MissionStatusTypeEnum.COMPLETED))
                {
                    CheckMonsterGetSkill();
                }
                else
                {
                    missionVer2Id2 = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_13);
                    if (missionVer2Id2 != null && (missionVer2Id2.StatusType == MissionStatusTypeEnum.VIEWED || missionVer2Id2.StatusType == MissionStatusTypeEnum.COMPLETED))
                    {
                        CheckMonsterGetSkill();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Walks the monsters sorted by attribute and acts on the first one with at least one unlocked
    /// skill: it subscribes SwitchToStrengthen, hands the monster to SwitchStateCallBack and
    /// returns, so at most one monster is handled per call and an empty list does nothing.
    /// </summary>
    public void CheckMonsterGetSkill(){
        MonsterService monsterService = SF.Get<MonsterService>();
        System.Collections.Generic.List<AppData.UserMonster> majorMonsters = monsterService.GetList(MonsterService.UserMonsterSortEnum.ATTRIBUTE);
        foreach (var monster in majorMonsters)
        {
            if(monster != null && monster.UnlockSkillList != null && monster.UnlockSkillList.Count > 0){
                SceneManager.Instance.OnSwitchStateAction += SwitchToStrengthen;
                SceneManager.Instance.SwitchStateCallBack(monster);
                Logger.Log("SwitchState SCENE_STRENGTHEN_RESULT");
                return;
            }
        }
    }
    private IEnumerator CheckResumePurchase() {
        // Clears the shared resume fields first so a package stored on an earlier visit is not
        // resumed again; only receipts in the added-coin state are examined below.
        CommonLogicManager.Instance._masterDiamondPackage = null;
        CommonLogicManager.Instance.ResumeTransactionId = string.Empty;
        CommonLogicManager.Instance.ResumeTransactionReceipt = string.Empty;
        var shopService = SF.Get<ShopService>();
        var userDiamondReceipts = shopService.GetAllUserDiamondReceipt();
        Logger.Log("CheckPedingTransactions " + userDiamondReceipts.Count);
        foreach (var receiptObj in userDiamondReceipts)
        {
            Logger.Log("Check " + receiptObj.IdOfPurchase + " : " + receiptObj.Status);
            if (receiptObj.Status == AppData.UserDiamondReceiptStatus.UserDiamondReceiptStatusAddedCoin)
            {
                AppData.MasterDiamondPackage objectPurchased = shopService.FindById(receiptObj.DiamonPackageId);
                // One-time packages and the special-shop, campaign and step-up gacha types make
                // the receipt the resume target; any other added-coin receipt is marked completed
                // and saved.
                if (objectPurchased.IsPackageOneTime || 
                    objectPurchased.DiamondPackageType == DiamondPackageTypeEnum.SPECIAL_SHOP ||
                    objectPurchased.DiamondPackageType == DiamondPackageTypeEnum.GACHA_CAMPAIGN_MONSTER ||
                    objectPurchased.DiamondPackageType == DiamondPackageTypeEnum.GACHA_CAMPAIGN_SKILL ||
                    objectPurchased.DiamondPackageType == DiamondPackageTypeEnum.GACHA_STEPUP
                   )
                {
                    CommonLogicManager.Instance._masterDiamondPackage = objectPurchased;
                    CommonLogicManager.Instance.ResumeTransactionId = receiptObj.IdOfPurchase;
                    CommonLogicManager.Instance.ResumeTransactionReceipt = receiptObj.Receipt;
                    // IsPackageOneTime is tested first, so a one-time package of any type takes
                    // the one-time gacha path.
                    if (objectPurchased.IsPackageOneTime)
                    {
                        CheckResumeGachaOneTime(receiptObj);
                    }
                    else if(objectPurchased.DiamondPackageType == DiamondPackageTypeEnum.SPECIAL_SHOP){
                        CheckResumeSpecialShop(receiptObj);
                    }
                    else if(objectPurchased.DiamondPackageType == DiamondPackageTypeEnum.GACHA_CAMPAIGN_MONSTER ||
                        objectPurchased.DiamondPackageType == DiamondPackageTypeEnum.GACHA_CAMPAIGN_SKILL){
                        CheckResumeGachaCampaign(receiptObj);
                    }
                    else if(objectPurchased.DiamondPackageType == DiamondPackageTypeEnum.GACHA_STEPUP){
                        CheckResumeGachaStepUp(receiptObj);
                    }
                    // Stops at the first resumable receipt, so one purchase is resumed per visit
                    // and later receipts are left as they are, including plain ones that would
                    // otherwise be marked completed.
                    break;
                }
                else
                {
                    receiptObj.Status = AppData.UserDiamondReceiptStatus.UserDiamondReceiptStatusCompleted;
                    shopService.UpdateReceipt(receiptObj);
                }
            }
        }
        // All the work above runs before this yield, which just ends the coroutine.
        yield return null;
    }
    /// <summary>
    /// Rechecks the package stored by CheckResumePurchase, then subscribes a lambda that ignores
    /// the switch arguments and passes the captured receipt to ResumeGacha as args[0]; the next
    /// three methods follow the same pattern for their package types.
    /// </summary>
    public void CheckResumeGachaOneTime(AppData.UserDiamondReceipt receiptObj){
        if(CommonLogicManager.Instance._masterDiamondPackage != null && 
            CommonLogicManager.Instance._masterDiamondPackage.IsPackageOneTime)
        {
            SceneManager.Instance.OnSwitchStateAction += (ContextEnum context, object[] args) => {
                ResumeGacha(ContextEnum.NONE, receiptObj);
            };
        }
    }
    public void CheckResumeSpecialShop(AppData.UserDiamondReceipt receiptObj){
        if(CommonLogicManager.Instance._masterDiamondPackage != null && 
            CommonLogicManager.Instance._masterDiamondPackage.DiamondPackageType == DiamondPackageTypeEnum.SPECIAL_SHOP){
            SceneManager.Instance.OnSwitchStateAction += (ContextEnum context, object[] args) => {
                ResumeSpecialShop(ContextEnum.NONE, receiptObj);
            };
        }
    }
    public void CheckResumeGachaCampaign(AppData.UserDiamondReceipt receiptObj){
        if(CommonLogicManager.Instance._masterDiamondPackage != null && (
            CommonLogicManager.Instance._masterDiamondPackage.DiamondPackageType == DiamondPackageTypeEnum.GACHA_CAMPAIGN_MONSTER ||
            CommonLogicManager.Instance._masterDiamondPackage.DiamondPackageType == DiamondPackageTypeEnum.GACHA_CAMPAIGN_SKILL)){
            SceneManager.Instance.OnSwitchStateAction += (ContextEnum context, object[] args) => {
                ResumeCampaignGacha(ContextEnum.NONE, receiptObj);
            };
        }
    }
    public void CheckResumeGachaStepUp(AppData.UserDiamondReceipt receiptObj){
        if(CommonLogicManager.Instance._masterDiamondPackage != null && CommonLogicManager.Instance._masterDiamondPackage.DiamondPackageType == DiamondPackageTypeEnum.GACHA_STEPUP)
        {
            SceneManager.Instance.OnSwitchStateAction += (ContextEnum context, object[] args) => {
                ResumeGachaStepUp(ContextEnum.NONE, receiptObj);
            };
        }
    }
    /// <summary>
    /// Assigning null drops every OnSwitchStateAction subscriber, not just this one. The receipt is
    /// read from args[0] with as, so a non-receipt becomes null, and empty args skip the resume.
    /// The package comes from CommonLogicManager, so this relies on CheckResumePurchase having
    /// stored it.
    /// </summary>
    public void ResumeGachaStepUp(ContextEnum context, params object[] args){
        SceneManager.Instance.OnSwitchStateAction = null;
        if(args.Length > 0){
            AppData.UserDiamondReceipt receiptObj = args[0] as AppData.UserDiamondReceipt;
            CommonLogicManager.Instance.ResumeGachaStepUp(CommonLogicManager.Instance._masterDiamondPackage, receiptObj);   
        }
    }
    /// <summary>
    /// Expects args[0] to be the monster handed to SwitchStateCallBack; anything else becomes null
    /// through as.
    /// </summary>
    public void SwitchToStrengthen(ContextEnum context, object[] args){
        SceneManager.Instance.OnSwitchStateAction = null;
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_STRENGTHEN_RESULT, args[0] as AppData.UserMonster);
    }
    /// <summary>
    /// Same flow as ResumeGachaStepUp, but resumes through CheckResumeBuyOneTime; the next two
    /// methods differ only in the CommonLogicManager call.
    /// </summary>
    public void ResumeGacha(ContextEnum context, params object[] args){
        SceneManager.Instance.OnSwitchStateAction = null;
        if(args.Length > 0){
            AppData.UserDiamondReceipt receiptObj = args[0] as AppData.UserDiamondReceipt;
            CommonLogicManager.Instance.CheckResumeBuyOneTime(CommonLogicManager.Instance._masterDiamondPackage, receiptObj);   
        }
    }
    public void ResumeSpecialShop(ContextEnum context, params object[] args){
        SceneManager.Instance.OnSwitchStateAction = null;
        if(args.Length > 0){
            AppData.UserDiamondReceipt receiptObj = args[0] as AppData.UserDiamondReceipt;
            CommonLogicManager.Instance.CheckResumeBuySpecialShop(CommonLogicManager.Instance._masterDiamondPackage, receiptObj);
        }
    }
    public void ResumeCampaignGacha(ContextEnum context, params object[] args){
        SceneManager.Instance.OnSwitchStateAction = null;
        if(args.Length > 0){
            AppData.UserDiamondReceipt receiptObj = args[0] as AppData.UserDiamondReceipt;
            CommonLogicManager.Instance.ResumeCampaignGacha(CommonLogicManager.Instance._masterDiamondPackage, receiptObj);
        }
    }
    /// <summary>
    /// Each UI module prefab is loaded from Resources, instantiated and parented under its anchor,
    /// then given unit scale so the anchor's layout applies unchanged.
    /// </summary>
    public void InitCommonModule() {
        var prefab = Resources.Load("PrefabContexts/ModuleHeader") as GameObject;
        var go = Instantiate(prefab) as GameObject;
        go.transform.localPosition = Vector2.zero;
        // The position is set before parenting, and SetParent is told not to keep world position, so
        // the final local position stays zero.
        go.transform.SetParent(HeaderParent.transform, false);
        go.transform.localScale = Vector3.one;

        prefab = Resources.Load("PrefabContexts/ModuleMainMenu") as GameObject;
        go = Instantiate(prefab) as GameObject;
        go.transform.localPosition = Vector2.zero;
        go.transform.SetParent(FooterParent.transform, false);
        go.transform.localScale = Vector3.one;

        prefab = Resources.Load("PrefabContexts/TopHeader") as GameObject;
        go = Instantiate(prefab) as GameObject;
        go.transform.localPosition = Vector2.zero;
        go.transform.SetParent(TopHeaderParent.transform, false);
        go.transform.localScale = Vector3.one;

        prefab = Resources.Load("PrefabContexts/ModuleLoading") as GameObject;
        go = Instantiate(prefab) as GameObject;
        go.transform.localPosition = Vector2.zero;
        go.transform.SetParent(LoadingParent.transform, false);
        go.transform.localScale = Vector3.one;

        // The background stays at the scene root instead of under an anchor, and is kept in
        // _bgScene so ClearBgScene can remove it.
        var prefabBG = Resources.Load("Prefabs/BackgroundScene") as GameObject;
        _bgScene = Instantiate(prefabBG) as GameObject;
    }

    public void ClearBgScene()
    {
        // DestroyImmediate removes it at once; afterwards Unity's overloaded null check treats the
        // field as null, so a second call does nothing.
        if (_bgScene != null)
            DestroyImmediate(_bgScene);
    }
    public void ActiveScreenClicker(bool isActive) {
        ScreenClicker.SetActive(isActive);
    }

    public void OnScreenClick() {
        // A tap only goes back when the current context is fully shown, and the clicker is hidden
        // before the state switch.
        if (SceneManager.Instance.CurrentState.Context.Status == BaseContext.ContextStatus.SHOW) {
            ScreenClicker.SetActive(false);
            SceneManager.Instance.SwitchBackState();
        }
    }
}
