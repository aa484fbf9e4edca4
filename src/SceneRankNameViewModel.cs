/*
 * Drives the title selection screen, where the player picks a head title and a tail title from
 * lists of ShougouSelectionController buttons. BeforeLoad fills listShougo from the master titles
 * and subscribes to both ListBinders, so each created button is recorded in listControllerHead or
 * listControllerTail. BeforeShow starts DelayInit, which waits until both button lists are
 * complete, then marks the equipped titles and refreshes buttons for titles gained since loading.
 * OnItemClick toggles the head or tail choice depending on IsShowBeforeTitle, and AfterHide saves
 * both choices along with the titles whose new flag was seen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Foundation.Databinding.Components;
using Foundation.Databinding.Model;

/// <summary>
///  称号設定画面
/// </summary>
public class SceneRankNameViewModel : SceneContext {
    /// <summary>
    /// UserInfoからData取得
    /// </summary>
    private AppData.UserInfo userInfo;

    //称号一覧
    public ObservableCollection<AppData.MasterShougou> listShougo = new ObservableCollection<AppData.MasterShougou>();

    //称号切り替えボタン用一組頭
    public ListBinder listBinderHeadObj;

    //称号切り替えボタン用一組後ろ
    public ListBinder listBinderTailObj;

    /// <summary>
    /// When true, clicks set the head title; when false, they set the tail title.
    /// </summary>
    [SerializeField]
    private bool _isShowBeforeTitle = false;

    [SerializeField]
    private ShougouSelectionController _headShougou;

    [SerializeField]
    private ShougouSelectionController _tailShougou;

    [SerializeField]
    private string _beforeText = "";

    [SerializeField]
    private string _afterText = "";

    //ユーザー称号ID一覧
    public List<string> listUserShougouId = new List<string>();

    //称号切り替えボタン用ひと組頭リスト
    public List<ShougouSelectionController> listControllerHead = new List<ShougouSelectionController>();

    //称号切り替えボタン用ひと組後ろリスト
    public List<ShougouSelectionController> listControllerTail = new List<ShougouSelectionController>();

    //数え用
    private int ShougouCount;

    /// <summary>
    /// Only used in BeforeLoad, as a temporary for the unique-title lookup.
    /// </summary>
    private AppData.UserShougou CurShougou;

    private UserShougouService service = SF.Get<UserShougouService>();

    /// <summary>
    /// Collects titles that were still flagged new when tapped, and is passed to UpdateListShougou
    /// in AfterHide.
    /// </summary>
    public List<AppData.UserShougou> listSelected = new List<AppData.UserShougou>();
    private UserShougouService userShougoService = SF.Get<UserShougouService>();
    private UserInfoService userInfoService = SF.Get<UserInfoService>();

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public SceneRankNameViewModel() {
    }

    public string BeforeText {
        get {
            return _beforeText;
        }
        set {
            _beforeText = value;
            NotifyProperty("BeforeText", value);
        }
    }

    public string AfterText {
        get {
            return _afterText;
        }
        set {
            _afterText = value;
            NotifyProperty("AfterText", value);
        }
    }

    public bool IsShowBeforeTitle {
        get {
            return _isShowBeforeTitle;
        }

        set {
            _isShowBeforeTitle = value;
            NotifyProperty("IsShowBeforeTitle", value);
        }
    }

    public ShougouSelectionController HeadShougou {
        get {
            return _headShougou;
        }
        set {
            _headShougou = value;
            NotifyProperty("HeadShougou", value);
        }
    }

    public ShougouSelectionController TailShougou {
        get {
            return _tailShougou;
        }
        set {
            _tailShougou = value;
            NotifyProperty("TailShougou", value);
        }
    }

    /// <summary>
    /// 画面ロード前の処理
    /// </summary>
    public override void BeforeLoad() {
        base.BeforeLoad();
        listShougo.Clear();
        listControllerHead.Clear();

        //わざわざリストを追加されたのを監視
        listBinderHeadObj.onAddItem.AddListener(OnAddItem);
        listBinderTailObj.onAddItem.AddListener(OnAddItemTail);

        foreach (var one in userShougoService.GetAllListMasterShougou()) {
            // A unique title is listed only when FindById finds a user record for its id;
            // non-unique titles are always listed.
            if (one.UniqueFlag) {
                CurShougou = service.FindById(one.Id);
                if (CurShougou != null) {
                    listShougo.Add(one);
                }
            } else {
                listShougo.Add(one);
            }
        }
        listUserShougouId = userShougoService.GetListIdAll();

        //ShougouCount
        ShougouCount = listUserShougouId.Count;
    }

    /// <summary>
    /// フッタータブの識別用
    /// </summary>
    protected override FooterButtonType ActiveFooterButton {
        get {
            return FooterButtonType.MENU;
        }
    }


    public override void PassParams(params object[] args) {
        base.PassParams(args);
        this.userShougoService.CheckUnlockShougou();
    }

    /// <summary>
    /// ビジュアルを表示する直前の処理。
    /// </summary>
    public override void BeforeShow() {
        base.BeforeShow();

        userInfo = userInfoService.FindOne();

        // Each show starts in head-title mode.
        IsShowBeforeTitle = true;

        this.listSelected.Clear();

        this.BeforeText = this.userShougoService.GetHeadTitle();
        this.AfterText = this.userShougoService.GetTailTitle();

        // Selection state is applied later in a coroutine, because the buttons are created
        // asynchronously by the list binders.
        StartCoroutine(DelayInit());
    }

    /// <summary>
    /// データの反映を1フレーム後にする
    /// </summary>
    private IEnumerator DelayInit() {
        //最初は全ての称号が生成されていない為
        while (this.listControllerHead.Count < this.listShougo.Count || this.listControllerTail.Count < this.listShougo.Count
            || this.listControllerHead.Exists(c => c.MasterShougou == null) || this.listControllerTail.Exists(c => c.MasterShougou == null)) {
            // Waits one frame at a time until both lists have as many buttons as listShougo and
            // every button has its MasterShougou, which each button sets in its own Start.
            yield return null;
        }

        //ついいてるかを識別するフラグ初期化
        for (int i = 0; i < this.listControllerHead.Count; i++) {
            // Only the first button whose master id equals the user's HeadTitle is selected.
            if (this.listControllerHead[i].MasterShougou.Id == this.userInfo.HeadTitle) {
                this.HeadShougou = this.listControllerHead[i];
                this.listControllerHead[i].IsSelected = true;
                break;
            }
        }

        foreach (var controller in this.listControllerTail) {
            if (controller.MasterShougou.Id == userInfo.TailTitle) {
                this.TailShougou = controller;
                controller.IsSelected = true;
                break;
            }
        }

        this.listUserShougouId = userShougoService.GetListIdAll();

        // For example, with ShougouCount 10 and 12 ids now, ids 10 and 11 are matched against the
        // head buttons. The tail button at the same index is reset too, so both lists must follow
        // the order of listShougo.
        if (this.ShougouCount < this.listUserShougouId.Count) {
            for (int j = this.ShougouCount; j < this.listUserShougouId.Count; j++) {
                for (int i = 0; i < this.listControllerHead.Count; i++) {
                    if (listControllerHead[i].MasterShougou.Id == this.listUserShougouId[j]) {
                        listControllerHead[i].ResetData();
                        listControllerTail[i].ResetData();
                    }
                }
            }
            // The count is updated so that a later show does not reset the same buttons again.
            this.ShougouCount = this.listUserShougouId.Count;
        }
    }

    public override void AfterHide() {
        base.AfterHide();
        string headId = string.Empty;
        string tailId = string.Empty;

        // An empty id is sent when no slot is chosen, or when the chosen button has no user title.
        if (this.HeadShougou != null && this.HeadShougou.CurShougou != null) {
            headId = this.HeadShougou.CurShougou.Id;
        }
        if (this.TailShougou != null && this.TailShougou.CurShougou != null) {
            tailId = this.TailShougou.CurShougou.Id;
        }
        userShougoService.UpdateShougou(headId, tailId);
        userShougoService.UpdateListShougou(this.listSelected);

        // Cleared after saving so that the same new flags are not sent again on the next hide.
        this.listSelected.Clear();
    }
    /// <summary>
    /// 後ろを設置ボタンタップ時
    /// </summary>
    public void OnClickAfterShow() {
        IsShowBeforeTitle = false;
    }

    /// <summary>
    /// 前を設置ボタンタップ時
    /// </summary>
    public void OnClickBeforeShow() {
        IsShowBeforeTitle = true;
    }

    /// <summary>
    /// 称　号側ボタンタップ時。
    /// </summary>
    public void OnItemClick(GameObject userShougo) {
        ShougouSelectionController target = userShougo.GetComponent<ShougouSelectionController>();
        //取得した称号
        if (target.CurShougou != null) {
            //new情報追加
            if (!listSelected.Contains(target.CurShougou)) {
                // A title is added only once, and only while it is still flagged new.
                if (target.CurShougou.IsNew) {
                    listSelected.Add(target.CurShougou);

                }
            }

            //前に設置するフラグの場合
            if (IsShowBeforeTitle) {
                //同じ称号の場合
                if (HeadShougou != null && HeadShougou.IdentifyId == target.IdentifyId) {
                    // Tapping the title that is already chosen, matched by IdentifyId, clears the
                    // head slot and its text.
                    HeadShougou.IsSelected = false;
                    HeadShougou = null;
                    BeforeText = string.Empty;
                } else {
                    if (HeadShougou != null) {
                        HeadShougou.IsSelected = false;
                    }
                    HeadShougou = target;
                    HeadShougou.IsSelected = true;

                    // The new flag is cleared on both the user title and the button, so it is
                    // removed from the data as well as from the view.
                    HeadShougou.CurShougou.IsNew = false;
                    HeadShougou.IsNew = false;

                    BeforeText = target.CurShougou.HeadTitle;
                }
            }
            else {
                //後ろに設置する称号の場合
                if (TailShougou != null && TailShougou.IdentifyId == target.IdentifyId) {
                    // The tail slot follows the same toggle rule as the head slot.
                    TailShougou.IsSelected = false;
                    TailShougou = null;
                    AfterText = string.Empty;
                }
                else {
                    if (TailShougou != null) {
                        TailShougou.IsSelected = false;
                    }
                    TailShougou = target;
                    TailShougou.IsSelected = true;

                    TailShougou.CurShougou.IsNew = false;
                    TailShougou.IsNew = false;

                    AfterText = target.CurShougou.TailTitle;
                }
            }
        }
    }

    #region リスト生成イベント

    /// <summary>
    /// 前側のボタンを動的に生成した際に呼ばれるイベント。
    /// </summary>
    public void OnAddItem(GameObject obj) {
        // The controller is looked up in the children because the created object may hold it below
        // its root.
        var com = obj.GetComponentInChildren<ShougouSelectionController>();
        listControllerHead.Add(com);
    }

    /// <summary>
    /// 後ろ側のボタンを動的に生成した際に呼ばれるイベント。
    /// </summary>
    public void OnAddItemTail(GameObject obj) {
        var com = obj.GetComponentInChildren<ShougouSelectionController>();
        listControllerTail.Add(com);
    }

    #endregion
}
