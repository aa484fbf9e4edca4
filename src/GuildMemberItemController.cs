/*
 * Backs one row of the guild member list: the binder supplies a UserGuildMember through
 * DataInstance, and tapping the row opens the member info scene with that member's UserInfo and
 * the parent guild screen's view model. The tap does nothing unless both the member and the
 * parent's CurUserGuild are set.
 */
using UnityEngine;

/// <summary>
/// ギルドメンバータブ
/// </summary>
public class GuildMemberItemController : ModuleContext, IBinding
{
    // ギルド画面ビューモデル
    public SceneGuildInfoViewModel mainController;

    // ギルドメンバー
    private AppData.UserGuildMember _curGuildMember;

    /// <summary>
    /// データ
    /// </summary>
    public object DataInstance
    {
        get
        {
            return _curGuildMember;
        }

        set
        {
            CurGuildMember = (AppData.UserGuildMember)value;
            if (CurGuildMember != null)
            {
            }
        }
    }

    /// <summary>
    /// ぎるどめんばー
    /// </summary>
    public AppData.UserGuildMember CurGuildMember
    {
        get
        {
            return _curGuildMember;
        }

        set
        {
            _curGuildMember = value;
            NotifyProperty("CurGuildMember", value);
        }
    }

    /// <summary>
    /// メンバー情報
    /// </summary>
    public void OnClickMemberInfo()
    {
        if (CurGuildMember != null && mainController.CurUserGuild != null)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_MEMBER_INFO, CurGuildMember.UserInfo, mainController);
        }
    }
}
