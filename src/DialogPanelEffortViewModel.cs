/*
 * Shows one monster chosen by id and keeps it current for the view. PassParams stores the id and
 * loads the monster, and the UserMonster listener reloads it when that same monster changes.
 * Setting UserMonster also re-notifies GetStars, so bound views redraw both. The help page opens
 * whenever the HELP_EFFORT_VALUE_KEY preference reads false.
 */
using UnityEngine;
using AppData;
using System.Collections.Generic;

public class DialogPanelEffortViewModel : DialogContext
{
	private string 					_monsterId;
	private UserMonster             _userMonter;
	private List<int> 				listStart = new List<int>();

	public DialogPanelEffortViewModel ()
	{

	}

	public UserMonster UserMonster {
		get {
			return _userMonter;
		}
		set {
			_userMonter = value;
			NotifyProperty ("UserMonster", value);
			NotifyProperty ("GetStars", this.GetStars);
		}
	}

	/// <summary>
	/// Clears and refills the same listStart on every read, adding one 1 per rarity step. A rarity
	/// that casts to 4 gives [1,1,1,1], and a null monster gives an empty list.
	/// </summary>
	public List<int> GetStars {
		get {
			listStart.Clear ();
			if (UserMonster != null) {
				for (int i = (int)UserMonster.MasterMonster.RarityType, j = 0; j < i; j++) {
					listStart.Add (1);
				}
			}
			return listStart;
		}
	}

    public override void BeforeLoad()
    {
        base.BeforeLoad();
        this.RegisterListener<UserMonster>(OnUserMonsterChanged);
    }

	public override void PassParams (params object[] args)
	{
		base.PassParams (args);
		if (args.Length > 0) {
			_monsterId = args[0] as string;
			ReloadMonster ();
		}
		UserPreferenceService prefSrv = SF.Get<UserPreferenceService> ();
		// just need show one time
		if (!prefSrv.GetBool (GameDefine.HELP_EFFORT_VALUE_KEY)) {
			ShowHelpDialog ();
		}
	}

	private void OnUserMonsterChanged(UserMonster userMonster)
	{
		// Events for other monsters, or those arriving before PassParams sets an id, are ignored.
		if (!string.IsNullOrEmpty (_monsterId) && _monsterId == userMonster.Id) {
			ReloadMonster ();
		}
	}

	public void ShowHelpDialog ()
	{
		string url = SettingHelper.SERVER_URL + "/web/page" + "?id=" +  GameDefine.HELP_EFFORT_VALUE + "&" + SettingHelper.WebParam ();
		SceneManager.Instance.ShowDialogWithoutHandle (ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpEffortValue, url);
	}

	private void ReloadMonster ()
	{
		this.UserMonster = SF.Get<MonsterService> ().FindById (_monsterId);
	}

	public void OnCloseDialog ()
	{
		this.DialogCallBack (0);
	}

	public void OnLockMonster ()
	{
		SF.Get<MonsterService>().LockMonsterEffort(this.UserMonster.Id);
	}
}
