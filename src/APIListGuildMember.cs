using UnityEngine;
using System.Collections.Generic;
using AppData;

/// <summary>
/// Guildのメンバー一覧
/// </summary>
public class APIListGuildMember : APIBase<Dictionary<string, object>>
{
	#region Variable

	/// <summary>
	/// API URL
	/// </summary>
	public const string API_URL = "{0}/api/guild/get_member";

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
		// The route is formatted onto the current server URL at call time, so a server switch
		// applies to later requests.
		return string.Format(API_URL, SettingHelper.SERVER_URL);
	}

	/// <summary>
	/// DictionaryからBodyを生成し、返す
	/// </summary>
	public override Dictionary<string, string> GetHeader()
	{
		// Uses the post-login header, so this call only makes sense once a session exists.
		return HeaderHelper.AfterLogin();
	}

	/// <summary>
	/// レスポンスのパース
	/// </summary>
	public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict)
	{
		// Only the "body" object of the response is returned, so callers never see fields outside
		// it.
		return JsonParser.GetDict(dict, "body");
	}

	#endregion //API Methods
}
