/*
 * Holds display state for one icon in the guild chat icon picker. UpdateData stores the monster,
 * takes its thumbnail id as the icon, then asks the parent SceneGuildEditChatIconViewModel whether
 * this entry is selected and whether it is the icon in use.
 */
using UnityEngine;

/// <summary>
/// アイコンチャットビューモデル
/// </summary>
public class IconChatViewModel : ModuleContext
{
    // 選択するかどうか
    private bool _isChoose;

    // モンスターのプロパティ
    public AppData.MasterMonster MasterMonster;

    // アイコンのモンスター
    private string _iconMonster;

    // アバターフラグ
    private bool _isLeaderItem;

    // 現在のアイコンを使用するかどうか
    private bool _isCurrentIcon;

    /// <summary>
    /// シーンアバター編集ビューモデル
    /// </summary>
    public SceneGuildEditChatIconViewModel SceneGuildEditChatIconViewModel;

    /// <summary>
    /// 選択されているかどうか
    /// </summary>
    public bool IsChoose
    {
        get
        {
            return _isChoose;
        }

        set
        {
            _isChoose = value;
            NotifyProperty("IsChoose", _isChoose);
        }
    }

    /// <summary>
    /// IconMonster
    /// </summary>
    public string IconMonster
    {
        get
        {
            return _iconMonster;
        }

        set
        {
            _iconMonster = value;
            NotifyProperty("IconMonster", _iconMonster);
        }
    }

    /// <summary>
    /// IsLeaderItem
    /// </summary>
    public bool IsLeaderItem
    {
        get
        {
            return _isLeaderItem;
        }

        set
        {
            _isLeaderItem = value;
            NotifyProperty("IsLeaderItem", _isLeaderItem);
        }
    }

    /// <summary>
    /// 現在使用しているアイコン
    /// </summary>
    public bool IsCurrentIcon
    {
        get
        {
            return _isCurrentIcon;
        }

        set
        {
            _isCurrentIcon = value;
            NotifyProperty("IsCurrentIcon", _isCurrentIcon);
        }
    }

    /// <summary>
    /// データ更新
    /// </summary>
    /// <param name="masterMonster"></param>
    public void UpdateData(AppData.MasterMonster masterMonster)
    {
        MasterMonster = masterMonster;
        // With a null monster IconMonster keeps its previous value, so IsLeaderItem then depends
        // on what was set before.
        if (MasterMonster != null)
        {
            // ギルドチャットアイコンを更新
            IconMonster = MasterMonster.ThumbnailImageId;
        }

        // アバターフラグを設定する
        IsLeaderItem = string.IsNullOrEmpty(IconMonster);

        // 選択するかどうか
        CheckIsChoose();
    }

    /// <summary>
    /// 選択するかどうか
    /// </summary>
    public void CheckIsChoose()
    {
        // 選択するかどうか
        IsChoose = SceneGuildEditChatIconViewModel.CheckIsChooseIconChat(this);

        // 現在使用しているアイコン
        if (MasterMonster != null)
        {
            // A monster entry is matched by its id, with the leader flag false.
            IsCurrentIcon = SceneGuildEditChatIconViewModel.CheckIsCurrentIconChat(MasterMonster.Id, false);
        }

        // アバターにチェックします.
        if (IsLeaderItem)
        {
            // The leader entry is checked with the id "-1" and the flag true, and this result
            // replaces the monster check when both apply.
            IsCurrentIcon = SceneGuildEditChatIconViewModel.CheckIsCurrentIconChat("-1", true);
        }
    }
}
