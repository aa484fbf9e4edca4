/*
 * Drives the monster item exchange scene: it fills a bound list of master monster items, leaving
 * out one fixed item, and turns a click on an entry into one of two dialogs. If a monster was
 * given through PassParams, the click opens a confirmation dialog for that monster; otherwise it
 * opens a dialog that leads on to a monster selection scene. Clicks count only from the end of
 * AfterShow until the next BeforeShow. Confirming in the results dialog runs ClickYes, which
 * writes logs, stores the new EvraRio balance, updates the monster's item slot and switches to
 * that monster's detail scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;

public class MonsterItemExchangeViewModel : SceneContext
{
    /// <summary>
    /// Read only by HideModules; when true, both header and footer are hidden.
    /// </summary>
    public bool IsEndBattle = false;
    private AppData.UserMonster userMonster;
    /// <summary>
    /// True only between a one-argument PassParams and the end of ClickYes; it decides which dialog
    /// OnClickMonsterItem opens.
    /// </summary>
    private bool isHaveMonster = false;
    private AppData.UserInfo _userInfo;
    /// <summary>
    /// Stays false until InitData has added the last item, which holds back IsReadyShow.
    /// </summary>
    private bool _isReadyShow = false;
    public GameObject redArrow = null;
    /// <summary>
    /// Makes InitData run once per instance; later shows reuse the filled list.
    /// </summary>
    private bool init= false;
    /// <summary>
    /// Cleared in BeforeShow and set at the end of AfterShow, so clicks during the show transition
    /// are dropped.
    /// </summary>
    private bool isShowPopup = false;
    /// <summary>
    /// Item from the last click, kept for OnClickOkExchangeRune, which runs later as a dialog
    /// callback.
    /// </summary>
    private AppData.MasterMonsterItem masterMonsterItem;

    public ObservableCollection<AppData.MasterMonsterItem> listMonsterItem = new ObservableCollection<AppData.MasterMonsterItem>();
    public MonsterItemExchangeViewModel()
    {

    }

    public AppData.UserInfo UserInfo
    {
        get
        {
            return _userInfo;
        }
        set
        {
            this._userInfo = value;
            this.NotifyProperty("UserInfo", value);
        }
    }

    public override bool IsReadyShow
    {
        get
        {
            return _isReadyShow;
        }
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MONSTER;
        }
    }

    void BackClick()
    {
        if (Status == ContextStatus.SHOW)
        {
            SceneManager.Instance.SwitchBackState();
        }
    }

    /// <summary>
    /// One argument means the scene was opened for a specific user monster. Any other shape clears
    /// isHaveMonster but keeps the previous userMonster reference.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        isHaveMonster = false;
        if (args != null && args.Length == 1)
        {
            isHaveMonster = true;
            userMonster = (AppData.UserMonster)args[0];
        }
    }

    /// <summary>
    /// 보여지는 Scene은 BeforeShow 내에 세팅해준다. 
    /// </summary>
    public override void BeforeShow()
    {
        base.BeforeShow();

        if (SceneManager.Instance.isBattleBack)
        {
            if (SceneManager.Instance.ScreenFaderImg != null)
            {
                SceneManager.Instance.ScreenFaderImg.color = new Color(0, 0, 0, 0);
                SceneManager.Instance.ScreenFaderImg.GetComponent<Canvas>().enabled = false;
            }
            SceneManager.Instance.isBattleBack = false;
        }
        isShowPopup = false;

        // Each show adds BackClick once and BeforeHide removes it, so the handler does not stack
        // across repeated shows.
        BaseRealScene.Instance.OnEscape += BackClick;
        UserInfo = SF.Get<UserInfoService>().FindOne();
        if (!init)
        {
            init = true;
            StartCoroutine("InitData");

        }
    }

    /// <summary>
    /// Yields a frame after each step and after each item added, spreading the load over several
    /// frames; _isReadyShow turns true only after the last item.
    /// </summary>
    private IEnumerator InitData()
    {
        UserInfo = SF.Get<UserInfoService>().FindOne();

        //render monster item
        listMonsterItem.Clear();
        List<AppData.MasterMonsterItem> list = new List<AppData.MasterMonsterItem>();
        list = SF.Get<MasterMonsterItemService>().GetMasterMonsterItemList();
        AppData.MasterMonsterItem item = SF.Get<MasterMonsterItemService>().FindById(GameDefine.ITEM_MISSION_VER2_15);
        yield return null;

        if (item != null)
        {
            list.Remove(item);
            yield return null;
        }
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                listMonsterItem.Add(list[i]);
                yield return null;
            }
        }
        yield return null;
        _isReadyShow = true;
    }

    public void OnClickMonsterItem(Foundation.Databinding.View.BindingContext binding)
    {
        if (!isShowPopup)
            return;
        if (!SceneManager.Instance.CheckNetworkOk())
        {
            return;
        }
        masterMonsterItem = (AppData.MasterMonsterItem)binding.DataInstance;
        // The price check uses the UserInfo read in BeforeShow; with too few points, a message
        // dialog opens and nothing changes.
        if (UserInfo.EvraRioPoint < masterMonsterItem.EvraRioPointPrice)
        {
            SceneManager.Instance.ShowMessageDialogBig(GameDefine.TITLE_NOT_ENOUGH_WWP,
                GameDefine.NOT_ENOUGH_WWP, null);
        }
        else if(isHaveMonster)
        {
            // Matches the results dialog's two-argument PassParams form: item first, then the
            // monster.
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MONSTER_ITEM_RESULTS, DialogContext.CreateCallBacks(new Callback(OnClickYes), new Callback(OnClickNo))
                , masterMonsterItem, userMonster);
        }
        else
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MONSTER_ITEM_BATTLE_ENGRAVED
                , DialogContext.CreateCallBacks(new Callback(OnClickOkExchangeRune))
                , masterMonsterItem);
            if (redArrow != null)
            {
                redArrow.SetActive(false);
            }
        }
    }

    public void OnClickOkExchangeRune(params object[] args)
    {
        // Does nothing if no item has been clicked yet.
        if (masterMonsterItem != null)
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_ITEM_SELECT_MONSTER, masterMonsterItem);
        }
    }

    /// <summary>
    /// yes
    /// </summary>
    /// <param name="args"></param>
    public void OnClickYes(params object[] args)
    {
        if (!SceneManager.Instance.CheckNetworkOk())
        {
            return;
        }

        // The results dialog's OnClickYes sends four values; any other count is ignored.
        if (args != null && args.Length == 4)
        {
            StartCoroutine(ClickYes(args));
        }
    }

    /// <summary>
    /// Before Hide
    /// </summary>
    public override void BeforeHide()
    {
        base.BeforeHide();
        BaseRealScene.Instance.OnEscape -= BackClick;
    }

    /// <summary>
    /// Example: a balance of 1000 and a price of 300 make the dialog send "700". The parsed 700
    /// becomes the new balance, while 1000 - 700 = 300, the amount spent, goes to the exchange log
    /// and the event sink. Both of those are computed from UserInfo before SetEvraRioPoint is
    /// called.
    /// </summary>
    private IEnumerator ClickYes(object[] args)
    {
        //change value
        int evrarioPoint = int.Parse(args[0].ToString());

        string userMonsterID = (string)args[1];
        string itemID = (string)args[2];
        bool isRuneSlot1 = (bool)args[3];

        //write log
        SF.Get<MasterMonsterItemService>().writeItemExchangeLog(userMonsterID, (int)UserInfo.EvraRioPoint - evrarioPoint, itemID);
        yield return null;


        //log
        GarveTec.SinkBuilder sink = new GarveTec.SinkBuilder();
        GarveTec.SinkBuilder.SinkEntity logSinkEvrario = new GarveTec.SinkBuilder.SinkEntity
                    ("wwp", EntityTypeEnum.EVRARIO_POINT.ToString(), ((int)UserInfo.EvraRioPoint - evrarioPoint),
                    ActionLogType.RUNE_EXCHANGE.ToString());
        logSinkEvrario.SetEntityName("EvrarioPoint");

        sink.AppendEntity(logSinkEvrario);
        sink.Append("rune_id", itemID);

        AppData.UserMonster userMon = SF.Get<MonsterService>().FindById(userMonsterID);
        // Logs the monster's MonsterId when the user monster is found, and falls back to the user
        // monster id itself.
        if (userMon != null)
        {
            sink.Append("monster_id", userMon.MonsterId);
        }
        else
        {
            sink.Append("monster_id", userMonsterID);
        }

        GarveTec.LANBETOLog.LogEvent(sink);

        //update evrario point
        SF.Get<UserInfoService>().SetEvraRioPoint(evrarioPoint);
        yield return null;

        //update userMonsterItem
        StorageHelper.Begin(true);
        SF.Get<MasterMonsterItemService>().UpdateUserMonsterItem(userMonsterID, itemID, isRuneSlot1);
        StorageHelper.Commit(true);
        yield return null;

        // Switches without history and then clears isHaveMonster, so a later item click without a
        // new PassParams takes the path that leads to monster selection.
        SceneManager.Instance.SwitchStateWithoutHistory(ContextEnum.SCENE_MONSTER_DETAIL, SF.Get<UserMonsterService>().FindById(userMonsterID));
        isHaveMonster = false;
    }

    /// <summary>
    /// no
    /// </summary>
    /// <param name="args"></param>
    public void OnClickNo(params object[] args)
    {

    }

    public void OnClickBack()
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MYPAGE);
    }

    public void OnClickNext()
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EVRARIO_MODE);
    }

    public override List<ContextEnum> HideModules()
    {
        if (IsEndBattle)
        {
            return new List<ContextEnum>{ContextEnum.MODULE_HEADER, ContextEnum.MODULE_FOOTER};
        }
        return base.HideModules();
    }

    public override void AfterShow()
    {
        base.AfterShow();

        // Runs only while VersionControl.IsApplyPushMissionV2 is false. A start-mission dialog
        // appears when this scene's push mission is GameDefine.MISSION_8 and the user's record of
        // it is still NEW.
        if (!VersionControl.IsApplyPushMissionV2)
        {
            AppData.MasterMission mission = SF.Get<MissionService>().CheckPushMission(SceneTypeEnum.EXCHANGE_ITEM);

            if (mission != null && mission.Id == GameDefine.MISSION_8)
            {
                AppData.UserMission missionInfo = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_8);

                if (missionInfo != null && missionInfo.StatusType == MissionStatusTypeEnum.NEW)
                {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_START_MISSION, null, mission);
                    SF.Get<MissionService>().GetDetailMission(mission.Id);
                }
            }
        }

        isShowPopup = true;
    }
}
