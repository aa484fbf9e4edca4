using UnityEngine;
using System.Collections.Generic;
using AppData;

/// <summary>
/// Sends the retire request with no body set here; the result is the response body as is.
/// </summary>
public class APIRetireSubmaster : APIBase<Dictionary<string, object>>
{
	#region Variable

	/// <summary>
	/// API URL
	/// </summary>
	public const string API_URL = "{0}/api/guild/retire_submaster";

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
		// Post-login header; calling this before login has finished will lack a session.
		return HeaderHelper.AfterLogin();
	}

	/// <summary>
	/// レスポンスのパース
	/// </summary>
	public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict)
	{
		// Only the "body" object is passed on to the caller.
		return JsonParser.GetDict(dict, "body");
	}

	#endregion //API Methods
}
