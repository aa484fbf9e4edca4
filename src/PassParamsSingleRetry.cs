/*
 * Carries the user, area, stage, ticket-event flag, optional killer monster and next context for a
 * retry after a single quest, in a form that can be written to JSON and read back. ToDict and
 * Serialize store each nested object as its own serialized string, and Deserialize rebuilds the
 * objects from strings written that way. CovertToPassParams and CovertToPassParamsHelper flatten
 * the same fields into positional argument arrays. They differ in whether UserInfoCommon leads the
 * array and whether the shared retry flag is set.
 */
using System.Collections.Generic;
using System.Text;
using AppData;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// シングル「もういちどILSへ」選択時のPassParams
/// </summary>
public class PassParamsSingleRetry
{
    #region プロパティ

    /// <summary>
    /// ユーザー
    /// </summary>
    public UserInfoCommon UserInfoCommon;

    /// <summary>
    /// エリア
    /// </summary>
    public UserArea UserArea;

    /// <summary>
    /// ステージ
    /// </summary>
    public UserStage UserStage;

    /// <summary>
    /// チケットを使うイベントか
    /// </summary>
    public bool IsTicketEvent;

    /// <summary>
    /// キラーモンスター
    /// </summary>
    public UserMonster KillerMonster;

    /// <summary>
    /// 次のコンテンツ
    /// </summary>
    public ContextEnum ContextEnum;

    #endregion プロパティ

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public PassParamsSingleRetry()
    {
        // ContextEnum is not assigned here, so it keeps the enum's default value.
        UserInfoCommon = null;
        UserArea = null;
        UserStage = null;
        IsTicketEvent = false;
        KillerMonster = null;
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="uc">ユーザー</param>
    /// <param name="userArea">エリア</param>
    /// <param name="userStage">ステージ</param>
    /// <param name="isTicketEvent">チケットを使うイベントか</param>
    /// <param name="killerMonster">キラーモンスター</param>
    /// <param name="contextEnum">次のコンテンツ</param>
    public PassParamsSingleRetry(UserInfoCommon uc, UserArea userArea, UserStage userStage, bool isTicketEvent, UserMonster killerMonster, ContextEnum contextEnum)
    {
        this.UserInfoCommon = uc;
        this.UserArea = userArea;
        this.UserStage = userStage;
        this.IsTicketEvent = isTicketEvent;
        this.KillerMonster = killerMonster;
        this.ContextEnum = contextEnum;
    }

    /// <summary>
    /// シリアライズ
    /// </summary>
    /// <returns>JSON</returns>
    public string Serialize()
    {
        // MiniJSON turns the dictionary from ToDict into a JSON object string, so nested objects
        // appear as string values inside it.
        return Json.Serialize(this.ToDict());
    }

    /// <summary>
    /// ディクショナリーに変換
    /// </summary>
    /// <returns>ディクショナリー</returns>
    public Dictionary<string, object> ToDict()
    {
        // A missing nested object is written as an empty string rather than JSON null. ContextEnum
        // is written by name and not by number, so Deserialize can parse it back.
        return new Dictionary<string, object>()
        {
            { "UserInfoCommon", this.UserInfoCommon != null ? this.UserInfoCommon.Serialize() : string.Empty },
            { "UserArea", this.UserArea != null ? this.UserArea.Serialize() : string.Empty },
            { "UserStage", this.UserStage != null ? this.UserStage.Serialize() : string.Empty },
            { "IsTicketEvent", this.IsTicketEvent },
            { "KillerMonster", this.KillerMonster != null ? this.KillerMonster.Serialize() : string.Empty },
            { "ContextEnum", this.ContextEnum.ToString() },
        };
    }

    /// <summary>
    /// デシリアライズ
    /// </summary>
    /// <param name="json">JSON</param>
    public void Deserialize(string json)
    {
        // If the text does not parse to a JSON object, dict is null and every field keeps its
        // current value.
        var dict = Json.Deserialize(json) as Dictionary<string, object>;

        if (dict != null)
        {
            // ユーザー
            this.UserInfoCommon = new UserInfoCommon();
            // UserInfoCommon, UserArea and UserStage are always replaced by new instances, even
            // when the stored string is empty. A field that was null before Serialize therefore
            // comes back as a non-null object.
            this.UserInfoCommon.Deserialize(JsonParser.GetString(dict, "UserInfoCommon", string.Empty));

            // エリア
            this.UserArea = new UserArea();
            this.UserArea.Deserialize(JsonParser.GetString(dict, "UserArea", string.Empty));

            // ステージ
            this.UserStage = new UserStage();
            this.UserStage.Deserialize(JsonParser.GetString(dict, "UserStage", string.Empty));

            // チケットを使用するイベントか
            this.IsTicketEvent = JsonParser.GetBool(dict, "IsTicketEvent");

            // キラーモンスター
            string strKillerMonster = JsonParser.GetString(dict, "KillerMonster", string.Empty);
            // Only KillerMonster restores null: an empty or missing string leaves it null,
            // matching what ToDict writes for a null monster.
            if (!string.IsNullOrEmpty(strKillerMonster))
            {
                this.KillerMonster = new UserMonster();
                this.KillerMonster.Deserialize(strKillerMonster);
            }
            else
            {
                this.KillerMonster = null;
            }

            // 次のコンテンツ
            this.ContextEnum = JsonParser.ParseEnumDefault<ContextEnum>(JsonParser.GetString(dict, "ContextEnum", string.Empty));
        }
    }

    /// <summary>
    /// もういちどILSへボタン押下時の分岐操作でPassParamsに変換して返却
    /// </summary>
    /// <returns>引数用配列</returns>
    public object[] CovertToPassParams()
    {
        // The array holds UserInfoCommon, UserArea, UserStage and IsTicketEvent in that order. The
        // killer monster is appended as a fifth element only when both it and its MasterMonster
        // are present, so the length is 5 or 4.
        object[] args;

        // A killer monster with master data is passed as the fifth argument; otherwise it is left
        // out of the args.
        if (this.KillerMonster != null && this.KillerMonster.MasterMonster != null)
        {
            // キラーもんすたーと表示
            args = new object[] { this.UserInfoCommon, this.UserArea, this.UserStage, this.IsTicketEvent, this.KillerMonster };
        }
        else
        {
            // キラーもんすたー非表示
            args = new object[] { this.UserInfoCommon, this.UserArea, this.UserStage, this.IsTicketEvent };
        }

        // This sets shared state on the logic manager as a side effect, so call this method only
        // when a retry is actually taking place.
        CommonLogicManager.Instance.isRetry = true;

        return args;
    }

    /// <summary>
    /// もういちどILSへボタン押下時の分岐操作でPassParamsに変換して返却
    /// </summary>
    /// <returns>引数用配列</returns>
    public object[] CovertToPassParamsHelper()
    {
        // Same layout as CovertToPassParams but without the leading UserInfoCommon, giving length
        // 4 or 3. It does not set the retry flag.
        object[] args;

        if (this.KillerMonster != null && this.KillerMonster.MasterMonster != null)
        {
            // キラーもんすたーと表示
            args = new object[] { this.UserArea, this.UserStage, this.IsTicketEvent, this.KillerMonster };
        }
        else
        {
            // キラーもんすたー非表示
            args = new object[] { this.UserArea, this.UserStage, this.IsTicketEvent };
        }

        return args;
    }
}
