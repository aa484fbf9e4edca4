/*
 * Scene context for the medal exchange screen. On load it registers a listener that copies
 * UserInfo changes into a bindable property. It also starts a coroutine that fills an observable
 * list with one MedalItemViewModel per master entry. Before showing, it opens the help page until
 * a preference flag is true and may push the next mission dialog. After hiding, it saves new rare
 * medal state unless the next scene is this one or the shop.
 */
using UnityEngine;
using System.Collections;
using Foundation.Databinding;
using Foundation.Databinding.Model;
using System.Collections.Generic;
using AppData;
using Foundation;

public class MedalExchangeViewModel : SceneContext {
	private UserInfo _userInfo;
	public ObservableCollection<MedalItemViewModel> listMasterMedalExchange = new ObservableCollection<MedalItemViewModel> ();

	public MedalExchangeViewModel () : base () {
	}

	public UserInfo UserInfo {
		get {
			return _userInfo;
		}
		set {
			_userInfo = value;
			// Setting the property raises a notification, so the listener and InitData both
			// refresh bound views.
			this.NotifyProperty ("UserInfo", value);
		}
	}

	public override void BeforeLoad () {
		base.BeforeLoad ();
        RegisterListener(new CRUDOnChange<UserInfo> (OnChangeUserInfo));
		// The coroutine is started by its name as a string, so renaming InitData breaks this call.
		StartCoroutine ("InitData");
	}

	IEnumerator InitData () {
		UserInfo = SF.Get<UserInfoService> ().FindOne ();
		// Clearing first keeps a repeated load from duplicating entries.
		listMasterMedalExchange.Clear ();
		List<MasterMedalExchange> list = SF.Get<MedalExchangeService> ().GetListItem ();
		for (int i = 0; i < list.Count; i++) {
			var item = new MedalItemViewModel (list [i]);
			listMasterMedalExchange.Add (item);
			// Adds one item per frame, so a list of 20 entries takes 20 frames to fill.
			yield return null;
		}
	}

	public void OnChangeUserInfo (UserInfo change) {
		UserInfo = change;
	}

	public override void BeforeShow () {
		base.BeforeShow ();
		// The default of false means help opens on every show until the preference is stored as
		// true, which this class does not do.
		if (!SF.Get<UserPreferenceService>().GetBool(GameDefine.HELP_BOX_EXCHANGE_MEDAL,false)) {
			OnClickHelpButton ();
		}
        if (CommonLogicManager.Instance.ShowNextMissionExchangeRareMedal)
        {
            CheckPushMission();
        }
    }

	public override void AfterHide () {
		base.AfterHide ();
		if (SceneManager.Instance.NextState != ContextEnum.SCENE_MEDAL_EXCHANGE && SceneManager.Instance.NextState != ContextEnum.SCENE_SHOP) {
			SceneManager.Instance.MainMenuViewModel.SaveNewRareMedal ();
		}
	}

	public void OnClickHelpButton () {
		// Builds the help URL from the server URL, the help page id and the extra web parameters,
		// in that order.
		string url = string.Format ("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, GameDefine.HELP_EXCHANGE_MEDAL, SettingHelper.WebParam () );
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW,null,HelpViewModel.WebStaticType.HelpExchangeMedal,url);
    }

    private void CheckPushMission()
    {
        MissionService missionService = SF.Get<MissionService>();
        AppData.MasterMission nextmission = missionService.CheckPushMission(SceneTypeEnum.EXCHANGE_RARE_MEDAL);
        if (nextmission != null)
        {
            // The flag is cleared only when a mission is found; otherwise the check repeats on the
            // next show.
            CommonLogicManager.Instance.ShowNextMissionExchangeRareMedal = false;
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_START_MISSION, null, nextmission);
        }
    }

	protected override FooterButtonType ActiveFooterButton {
		get {
			return FooterButtonType.SHOP;
		}
	}
}
