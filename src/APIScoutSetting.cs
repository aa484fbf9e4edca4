using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Guildのスカウト設定
/// </summary>
public class APIScoutSetting : APIBase<string>
{
	#region Variable

	/// <summary>
	/// API URL
	/// </summary>
	public const string API_URL = "{0}/api/guild/scout_setting";

	#endregion //Variable

	#region Constructors

	/// <summary>
	/// The flag is sent as a JSON boolean under "is_scout_setting".
	/// </summary>
	public APIScoutSetting(bool setting)
	{
		Body = new Dictionary<string, object>()
		{
			{"is_scout_setting", setting}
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
		// The response is not read; callers learn of success only from the completion callback.
		return string.Empty;
	}

	/// <summary>
	/// Opts out of the guild switch check, so the setting can change while the user is not in a
	/// guild.
	/// </summary>
	protected override bool IsUseGuildSW()
	{
		return false;
	}
	#endregion //API Methods
}
