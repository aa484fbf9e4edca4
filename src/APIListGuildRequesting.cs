using UnityEngine;
using System.Collections.Generic;
using AppData;

/// <summary>
/// GuildのRequest一覧
/// </summary>
public class APIListGuildRequesting : APIBase<Dictionary<string, object>>
{
	#region Variable

	/// <summary>
	/// API URL
	/// </summary>
	public const string API_URL = "{0}/api/guild/get_guild_request";

	#endregion //Variable



	#region Property
	/// <summary>
	/// APIグループの種類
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
		// Needs the post-login header, so this call must wait until login has finished.
		return HeaderHelper.AfterLogin();
	}

	/// <summary>
	/// レスポンスのパース
	/// </summary>
	public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict)
	{
		// Only the "body" object is passed on; the caller reads the request list from it.
		return JsonParser.GetDict(dict, "body");
	}

	/// <summary>
	/// Returning false opts this request out of the guild switch check that the base class applies
	/// by default.
	/// </summary>
	protected override bool IsUseGuildSW()
	{
		return false;
	}
	#endregion //API Methods
}
