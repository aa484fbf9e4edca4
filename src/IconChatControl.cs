/*
 * Receives a MasterMonster from the binder and forwards it to the attached IconChatViewModel. Null
 * clears the stored monster without calling the view model.
 */
using UnityEngine;

/// <summary>
/// アイコンチャットコントロール
/// </summary>
public class IconChatControl : UnityEngine.MonoBehaviour, IBinding
{
    // アイコンチャットビューモデル
    public IconChatViewModel IconChatViewModel;

    // モデル
    private AppData.MasterMonster _masterMonster;

    /// <summary>
    /// データ
    /// </summary>
    public object DataInstance
    {
        get
        {
            return _masterMonster;
        }

        set
        {
            if (value == null)
            {
                _masterMonster = null;
            }
            else
            {
                _masterMonster = (AppData.MasterMonster)value;
                IconChatViewModel.UpdateData(_masterMonster);
            }
        }
    }
}
