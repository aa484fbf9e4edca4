using UnityEngine;
using System.Collections.Generic;
using AppData;

/// <summary>
/// Guildのスカウトを確認済み
/// </summary>
public class APIRemoveScout : APIBase<string>
{
	#region Variable

	/// <summary>
	/// API URL
	/// </summary>
	public const string API_URL = "{0}/api/guild/scout_remove";

	#endregion //Variable

	#region Constructors

	/// <summary>
	/// The scout entries are sent as they are under "data"; the server sets what keys each entry
	/// needs.
	/// </summary>
	public APIRemoveScout(List<Dictionary<string, string>> scoutInfos)
	{
		Body = new Dictionary<string, object>()
		{
			{"data", scoutInfos}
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
		// The response is not parsed; success is signalled only by the call completing.
		return string.Empty;
	}

	/// <summary>
	/// Opts out of the guild switch check, since scout handling does not need the user to be in a
	/// guild.
	/// </summary>
	protected override bool IsUseGuildSW()
	{
		return false;
	}
	#endregion //API Methods
}
