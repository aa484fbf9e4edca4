using UnityEngine;
using System.Collections.Generic;
using AppData;

/// <summary>
/// Memberで持ってるGuildへ参加申請Request一覧
/// </summary>
public class APIListMemberRequesting : APIBase<List<UserGuildMemberRequest>>
{
	#region Variable

	/// <summary>
	/// API URL
	/// </summary>
	public const string API_URL = "{0}/api/guild/get_member_request";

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
		// Sent with the post-login header, so this call needs a session already in place.
		return HeaderHelper.AfterLogin();
	}

	/// <summary>
	/// レスポンスのパース
	/// </summary>
	public override List<UserGuildMemberRequest> PreProcess(Dictionary<string, object> dict)
	{
		// Everything outside the response's "body" object is dropped before parsing.
		Dictionary<string, object> body = JsonParser.GetDict(dict, "body");
		// The "requests" array inside the body is turned into typed request objects here.
		return UserGuildMemberRequest.ParseList(JsonParser.GetListDict (body, "requests"));
	}
	#endregion //API Methods
}
