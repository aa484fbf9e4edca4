using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Guildに他ユーザーをスカウト
/// </summary>
public class APIScoutUser : APIBase<string>
{
	#region Variable

	/// <summary>
	/// API URL
	/// </summary>
	public const string API_URL = "{0}/api/guild/scout";

	#endregion //Variable

	#region Constructors

	/// <summary>
	/// Both ids go into the body as they are; no empty check is made on the client side.
	/// </summary>
	public APIScoutUser(string guildId, string clientId)
	{
		Body = new Dictionary<string, object>()
		{
			{"guild_id", guildId},
			{"client_id", clientId}
		};
	}
	#endregion //Constructors

	#region Property
	/// <summary>
	/// API GROUPタイプ
	/// </summary>
	protected override API_GROUP_TYPE apiGroupType
	{
		get
		{
			return API_GROUP_TYPE.API_GUILD;
		}
	}

	#endregion //Property



	#region API Methods

	/// <summary>
	/// リトライするかどうか
	/// </summary>
	public override bool IsRetry()
	{
		return false;
	}

	/// <summary>
	/// エラー時にGUI表示するか
	/// </summary>
	public override bool IsGUI()
	{
		return true;
	}

	/// <summary>
	/// API URLを取得
	/// </summary>
	public override string GetUrl()
	{
		return string.Format(API_URL, SettingHelper.SERVER_URL);
	}

	/// <summary>
	/// DictionaryからBodyを生成し、返す
	/// </summary>
	public override Dictionary<string, string> GetHeader()
	{
		return HeaderHelper.AfterLogin();
	}

	/// <summary>
	/// レスポンスのパース
	/// </summary>
	public override string PreProcess(Dictionary<string, object> dict)
	{
		// The response is discarded; an empty string only marks success.
		return string.Empty;
	}

	/// <summary>
	/// Opts out of the guild switch check, since scouting is keyed by the ids in the body.
	/// </summary>
	protected override bool IsUseGuildSW()
	{
		return false;
	}
	#endregion //API Methods
}
