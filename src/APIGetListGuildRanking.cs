using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The API group is not set here, so the base class default is used.
/// </summary>
public class APIGetListGuildRanking : APIBase<Dictionary<string, object>>
{
	#region Variable


	/// <summary>
	/// API URL
	/// </summary>
	public const string API_URL = "{0}/api/heroes_challenge/get_list_guild_ranking";


	#endregion //Variable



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
	public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict)
	{
		// Only the "body" object of the ranking response is passed on.
		return JsonParser.GetDict(dict, "body");
	}

	#endregion //API Methods
}
