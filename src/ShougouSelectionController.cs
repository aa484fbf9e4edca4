/*
 * Backs one title button. In Start it takes its master title from the bound data instance.
 * ResetData then looks up the user's record for that title and sets the head text, tail text, new
 * flag and black-text flag from it, or sets "???" placeholders with black text when no record
 * exists. Each property setter calls NotifyProperty under its own name. SceneRankNameViewModel
 * reads MasterShougou and CurShougou and calls ResetData when a title is gained while its screen
 * is open.
 */
using UnityEngine;
using Foundation.Databinding.View;

/// <summary>
///  称号ボタンタップ時イベント
/// </summary>
public class ShougouSelectionController : ModuleContext {
    /// <summary>
    /// モジュールデータ区切り用
    /// </summary>
    public BindingContext data;

    /// <summary>
    /// ユーザー称号。
    /// </summary>
    [SerializeField]
    private AppData.UserShougou _curShougou;

    /// <summary>
    /// マスター称号
    /// </summary>
    [SerializeField]
    private AppData.MasterShougou _masterShougou;

    [SerializeField]
    private bool _isSelected = false;

    /// <summary>
    /// Not serialized; ResetData copies it from the user title's IsNew, or sets it to false when
    /// there is no record.
    /// </summary>
    private bool _isNew = false;

    private UserShougouService service = SF.Get<UserShougouService>();

    #region プロパティ
    /// <summary>
    /// ユーザー称号
    /// </summary>
    public AppData.UserShougou CurShougou {
        get {
            return this._curShougou;
        }
        set {
            this._curShougou = value;
            this.NotifyProperty("CurShougou", value);
        }
    }

    /// <summary>
    /// マスター称号
    /// </summary>
    public AppData.MasterShougou MasterShougou {
        get {
            return this._masterShougou;
        }
        set {
            this._masterShougou = value;
            this.NotifyProperty("MasterShougou", value);
        }
    }

    /// <summary>
    /// 選択したフラグ
    /// </summary>
    public bool IsSelected {
        get {
            return this._isSelected;
        }

        set {
            this._isSelected = value;
            this.NotifyProperty("IsSelected", value);
        }
    }

    /// <summary>
    /// 称号に新規フラグを立てる
    /// </summary>
    public bool IsNew {
        get {
            return this._isNew;
        }
        set {
            this._isNew = value;
            this.NotifyProperty("IsNew", value);
        }
    }

    private string _currentTitle;
    /// <summary>
    /// 現在の称号
    /// </summary>
    public string CurrentTitle
    {
        get { return this._currentTitle; }
        set
        {
            this._currentTitle = value;
            this.NotifyProperty("CurrentTitle", value);
        }
    }

    private string _currentTailTitle;
    /// <summary>
    /// 現在の後ろ称号
    /// </summary>
    public string CurrentTailTitle
    {
        get { return this._currentTailTitle; }
        set
        {
            this._currentTailTitle = value;
            this.NotifyProperty("CurrentTailTitle", value);
        }
    }
    private bool _isBlack;
    /// <summary>
    /// 文字を黒くするフラグ
    /// </summary>
    public bool IsBlack
    {
        get { return this._isBlack; }
        set
        {
            this._isBlack = value;
            this.NotifyProperty("IsBlack", value);
        }
    }
    #endregion

    #region unity

    /// <summary>
    /// Start
    /// </summary>
    private void Start() {
        //初期フラグはOFF
        IsSelected = false;

        //称号一個一個のマスター
        MasterShougou = data.DataInstance as AppData.MasterShougou;
        // Runs after MasterShougou is set, because ResetData looks up the user title by its id.
        ResetData();

    }
    #endregion

    /// <summary>
    /// 称号データを再取得して表示を更新する。
    /// </summary>
    public void ResetData()
    {
        // When there is no master title, CurShougou keeps whatever value it already had.
        if (this.MasterShougou != null)
        {
            // ユーザー称号を取得する
            this.CurShougou = service.FindById(this.MasterShougou.Id);
        }

        // A found record shows its real titles and normal text, and its new flag is copied to the
        // button.
        if (this.CurShougou != null)
        {
            this.CurrentTitle = CurShougou.HeadTitle;
            this.CurrentTailTitle = CurShougou.TailTitle;
            this.IsNew = this.CurShougou.IsNew;
            this.IsBlack = false;

        }
        else
        {
            // A title the user lacks shows "???" for both parts, with black text and no new flag.
            this.CurrentTitle = "???";
            this.CurrentTailTitle = "???";
            this.IsBlack = true;
            this.IsNew = false;
        }


    }

}
