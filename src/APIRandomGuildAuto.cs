using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Asks the server to place the user in a guild at random; the result is the response body as is.
/// </summary>
public class APIRandomGuildAuto : APIBase<Dictionary<string, object>>
{
	#region Variable

	/// <summary>
	/// API URL
	/// </summary>
	public const string API_URL = "{0}/api/guild/auto_join";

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
		return HeaderHelper.AfterLogin();
	}

	/// <summary>
	/// レスポンスのパース
	/// </summary>
	public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict)
	{
		// Only the "body" object of the response is handed back.
		return JsonParser.GetDict(dict, "body");
	}

	/// <summary>
	/// Opts out of the guild switch check, since this call may be made before the user has joined a
	/// guild.
	/// </summary>
	protected override bool IsUseGuildSW()
	{
		return false;
	}
	#endregion //API Methods
}
