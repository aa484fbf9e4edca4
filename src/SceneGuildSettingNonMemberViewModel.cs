/*
 * Toggles the scout setting. BeforeShow fetches the value from GuildService and keeps a copy as
 * the baseline. The screen becomes ready only after either callback runs, and the error path
 * returns to the previous state. Toggling changes only the local property. AfterHide calls
 * SetScoutSetting only when the value differs from the baseline, and shows a sync error if that
 * fails.
 */
using UnityEngine;

public class SceneGuildSettingNonMemberViewModel : SceneContext
{
	public SceneGuildSettingNonMemberViewModel()
	{

	}

	protected override FooterButtonType ActiveFooterButton
	{
		get { return FooterButtonType.HOME; }
	}

	bool _isReadyShow = false;
	public override bool IsReadyShow
	{
		get { return _isReadyShow; }
	}

	public override void BeforeShow()
	{
		base.BeforeShow();
		this._isReadyShow = false;
		var guildService = SF.Get<GuildService>();
		guildService.GetScoutSetting(_enable =>
		{
			_isReadyShow = true;
			EnableScout = _enable;
			originalEnableScout = EnableScout;
		}, (_int, _string) =>
		{
			Debug.Log("Get Scout Setting Error: " + _int + "___" + _string);
			_isReadyShow = true;
			SceneManager.Instance.SwitchBackState();
		});
	}

	public override void AfterHide()
	{
		base.AfterHide();
		if(EnableScout != originalEnableScout)
		{
			var guildService = SF.Get<GuildService>();
			guildService.SetScoutSetting(EnableScout, () =>
			{

			}, (_int, _string) =>
			{

				SceneManager.Instance.ShowMessageDialog(GameDefine.SYNC_ERROR);
			});
		}
		
	}

	private bool originalEnableScout;

	public bool EnableScout
	{
		get => _enableScout;
		set
		{
			_enableScout = value;
			NotifyProperty("EnableScout", _enableScout);
		}
	}
	private bool _enableScout;

	#region UnityEvents
	public void OnClickScout(bool _enableScout)
	{
		if(EnableScout != _enableScout)
		{
			EnableScout = _enableScout;
		}
	}
	#endregion
}
