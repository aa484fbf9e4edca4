/*
 * Drives the reception screen for one CRM event. BeforeLoad fills the shared banner and background
 * images from the CRM config. PassParams then resolves the event, looks up the user's
 * participation record and fills the event-specific images and end time. CheckCMRStatus derives
 * the visible state: it asks CheckFullAndEndTime whether the event is closed, otherwise shows
 * either the join button or a status message, then rebuilds the reward list. Joining, the
 * 30-second repeating closed check and the download button all go back through these checks, and
 * BeforeHide cancels the repeating check.
 */
using UnityEngine;
using Foundation.Databinding;

using UnityEngine.EventSystems;
using UnityEngine.UI;
using Foundation.Databinding.Model;


namespace CRM
{
	/// <summary>
	/// One row of the reward list; InitDataReward builds these from the event's partner triggers.
	/// </summary>
	public class CRMReward{
		public string Icon;
		public string Title;
		public string Description;
		/// <summary>
		/// True when the user's event record reports this trigger's reward as received; false when
		/// the user has not joined.
		/// </summary>
		public bool IsReceiveReward;

		public CRMReward(string icon, string title, string description, bool isReceiveReward){
			Icon = icon;
			Title = title;
			Description = description;
			IsReceiveReward = isReceiveReward;
		}
	}
}

public class SceneCRMReceptionViewModel : SceneContext
{
	/// <summary>
	/// Bound reward rows, cleared and refilled by InitDataReward on every status refresh.
	/// </summary>
	public ObservableCollection<CRM.CRMReward> listCRMReward = new ObservableCollection<CRM.CRMReward>();


	protected override FooterButtonType ActiveFooterButton {
		get {
			return FooterButtonType.HOME;
		}
	}

	private string _imageIntro;

	public string ImageIntro {
		get{ return _imageIntro; }
		set {
			_imageIntro = value;
			NotifyProperty ("ImageIntro", _imageIntro); 
		}
	}

	private string _endTime;

	public string EndTime {
		get{ return _endTime; }
		set {
			_endTime = value;
			NotifyProperty ("EndTime", _endTime); 
		}
	}


	private string _imageBannerA;

	public string ImageBannerA {
		get{ return _imageBannerA; }
		set {
			_imageBannerA = value;
			NotifyProperty ("ImageBannerA", _imageBannerA); 
		}
	}


	private string _imageBannerA2;

	public string ImageBannerA2 {
		get{ return _imageBannerA2; }
		set {
			_imageBannerA2 = value;
			NotifyProperty ("ImageBannerA2", _imageBannerA2); 
		}
	}


	private string _imageBannerB;

	public string ImageBannerB {
		get{ return _imageBannerB; }
		set {
			_imageBannerB = value;
			NotifyProperty ("ImageBannerB", _imageBannerB); 
		}
	}


	private string _imageBannerC;

	public string ImageBannerC {
		get{ return _imageBannerC; }
		set {
			_imageBannerC = value;
			NotifyProperty ("ImageBannerC", _imageBannerC); 
		}
	}


	private string _imageBackGroundA;

	public string ImageBackGroundA {
		get{ return _imageBackGroundA; }
		set {
			_imageBackGroundA = value;
			NotifyProperty ("ImageBackGroundA", _imageBackGroundA); 
		}
	}

	private string _imageBackGroundB;

	public string ImageBackGroundB {
		get{ return _imageBackGroundB; }
		set {
			_imageBackGroundB = value;
			NotifyProperty ("ImageBackGroundB", _imageBackGroundB); 
		}
	}

	private string _imageBannerDownLoadApp;

	public string ImageBannerDownLoadApp {
		get{ return _imageBannerDownLoadApp; }
		set {
			_imageBannerDownLoadApp = value;
			NotifyProperty ("ImageBannerDownLoadApp", _imageBannerDownLoadApp); 
		}
	}

	private string _imageBot;

	public string ImageBot {
		get{ return _imageBot; }
		set {
			_imageBot = value;
			NotifyProperty ("ImageBot", _imageBot); 
		}
	}


	private string _textFooter;

	public string TextFooter {
		get{ return _textFooter; }
		set {
			_textFooter = value;
			NotifyProperty ("TextFooter", _textFooter); 
		}
	}

	private string _contentStatus;

	public string ContentStatus {
		get{ return _contentStatus; }
		set {
			_contentStatus = value;
			NotifyProperty ("ContentStatus", _contentStatus); 
		}
	}


	/// <summary>
	/// Status panel and join button are toggled as opposites: when one is active the other is
	/// hidden.
	/// </summary>
	public GameObject CRMStatus;
	public GameObject Joint;
	/// <summary>
	/// Shown when downloading is not possible, that is, when the event has ended or is full.
	/// </summary>
	public GameObject DownLoadInActive;

	public GameObject ScrollView;

	public GameObject endTime;

	/// <summary>
	/// Set in PassParams; most methods below read it without a null check, so they depend on
	/// PassParams having received one argument.
	/// </summary>
	AppData.MasterCRMEvent MasterCRMEvent;
	/// <summary>
	/// The user's participation record for the event, null until the user has joined.
	/// </summary>
	AppData.UserCRMEvent UserCRMEvent;

	public SceneCRMReceptionViewModel()
	{
		
	}

	/// <summary>
	/// Only the config-wide images are set here; the event-specific ones come later in PassParams.
	/// </summary>
	public override void BeforeLoad ()
	{
		base.BeforeLoad ();

		AppData.MasterCRMConfig masterCRMConfig = CRUDFactory.GetCRUDByModel<AppData.MasterCRMConfig> ().FindOne ();

		if (masterCRMConfig != null) {
			ImageBannerA2 = masterCRMConfig.ImageEventReceptionA;
			ImageBannerB = masterCRMConfig.ImageEventReceptionB;
			ImageBannerC = masterCRMConfig.ImageEventReceptionC;
			ImageBackGroundA = masterCRMConfig.ImageEventReceptionBackGroundA;
			ImageBackGroundB = masterCRMConfig.ImageEventReceptionBackGroundB;
		}
	}

	/// <summary>
	/// Expects exactly one argument; any other count leaves the event unset and skips the setup and
	/// the repeating check.
	/// </summary>
	public override void PassParams (params object[] args)
	{
		base.PassParams (args);

		if (args != null && args.Length == 1) {
			// Accepts either the event object itself, as the top screen passes it, or any value
			// whose ToString gives an event id to look up.
			if (args [0] is AppData.MasterCRMEvent) {
				MasterCRMEvent = (AppData.MasterCRMEvent)args [0];
			} else {
				MasterCRMEvent = CRUDFactory.GetCRUDByModel<AppData.MasterCRMEvent> ().FindById (args [0].ToString ());
			}
			ImageBot = MasterCRMEvent.ImageNoteReception;
			var crmService = SF.Get<CRMService> ();
			UserCRMEvent = crmService.FindById (MasterCRMEvent.Id);
			// Only an already joined user who has not yet received every reward gets a server
			// refresh; success replaces the record and re-derives the status, failure is only
			// logged.
			if (UserCRMEvent != null && !UserCRMEvent.DidReceiveFullReward ()) {
				crmService.UpdateCRMEvent (MasterCRMEvent, (AppData.UserCRMEvent userEvent) => {
					UserCRMEvent = userEvent;
					CheckCMRStatus ();
				}, (int errorCode, string message) => {
					Debug.LogError ("Join Error " + message);
				});
			}
			ImageBannerDownLoadApp = MasterCRMEvent.ImageDownloadAppIdReception;
			ImageIntro = MasterCRMEvent.ImageIdReception;
			ImageBannerA = MasterCRMEvent.ImageBanner1Reception;

			EndTime = SceneCRMTopViewModel.CRMEndTimeFormat (MasterCRMEvent.EndDate);
			// CRMEndTimeFormat returns an empty string for a non-positive end date, which hides
			// the end-time object.
			endTime.SetActive (!string.IsNullOrEmpty (EndTime));

			InitDataReward ();
			// Rewards are built first and rebuilt again inside CheckCMRStatus when the event is
			// open, so the list is filled even when that method returns early.
			CheckCMRStatus ();
			CheckDownLoad ();
			// Unity calls the closed check every 30 seconds after a first 30-second delay; the
			// returned bool is discarded, but the call refreshes the panel and message as a side
			// effect.
			InvokeRepeating ("CheckFullAndEndTime", 30f, 30f);
		}
	}

	public void CheckCMRStatus ()
	{
		// When the event is closed, the panel and message are already set and the reward rebuild
		// at the end is skipped.
		if (CheckFullAndEndTime ()) {
			return;
		}

		if (UserCRMEvent != null) {
			CRMStatus.SetActive (true);
			Joint.SetActive (false);

			// Each known participation status formats its message with the event name; any other
			// value gets a fixed exceptional message.
			switch (UserCRMEvent.GetUserCRMEventStatus ()) {
			case AppData.UserCRMEventStatus.UserCRMEventStatusNew:
				ContentStatus = string.Format (GameDefine.CRM_STATUS_NEW, MasterCRMEvent.Name);
				break;
			case AppData.UserCRMEventStatus.UserCRMEventStatusSent:
				ContentStatus = string.Format (GameDefine.CRM_STATUS_SENT, MasterCRMEvent.Name);
				break;
			case AppData.UserCRMEventStatus.UserCRMEventStatusDone:
				ContentStatus = string.Format (GameDefine.CRM_STATUS_DONE, MasterCRMEvent.Name);
				break;
			default:
				ContentStatus = GameDefine.CRM_STATUS_EXCEPTIONAL;
				break;
			}
		} else {
			CRMStatus.SetActive (false);
			Joint.SetActive (true);
		}
		InitDataReward ();
	}

	/// <summary>
	/// Returns true and shows the closed message when the event is outside its start and end dates
	/// or is flagged full. The date check runs first, so an event that is both ended and full shows
	/// the ended message.
	/// </summary>
	public bool CheckFullAndEndTime ()
	{
		if (!TimeHelper.InDate (MasterCRMEvent.StartDate, MasterCRMEvent.EndDate, null)) {
			CRMStatus.SetActive (true);
			Joint.SetActive (false);
			ContentStatus = GameDefine.CRM_STATUS_IS_END;
			return true;
		}
		if (MasterCRMEvent.IsFullMemberReception) {
			CRMStatus.SetActive (true);
			Joint.SetActive (false);
			ContentStatus = string.Format (GameDefine.CRM_STATUS_IS_FULL, MasterCRMEvent.NumberFullMember);
			return true;
		}
		return false;
	}

	public void CheckDownLoad(){
		// Calling CheckCanDownLoad also refreshes the status panel, because it runs the closed
		// check.
		DownLoadInActive.SetActive (!CheckCanDownLoad ());
	}

	public bool CheckCanDownLoad(){
		return !CheckFullAndEndTime ();
	}

	public void InitDataReward(){
		listCRMReward.Clear ();
		if (MasterCRMEvent.PartnerTriggers != null && MasterCRMEvent.PartnerTriggers.Count > 0) {
			for (int i = 0; i < MasterCRMEvent.PartnerTriggers.Count; i++) {
				// Icon comes from the reward image, Title from the trigger name and Description
				// from the reward title.
				listCRMReward.Add (new CRM.CRMReward (MasterCRMEvent.PartnerTriggers [i].GameReward.ImageId, MasterCRMEvent.PartnerTriggers [i].Name, MasterCRMEvent.PartnerTriggers [i].GameReward.Title, UserCRMEvent != null ? UserCRMEvent.DidReceiveReward (MasterCRMEvent.PartnerTriggers [i]) : false));
			}
		}
	}

	public override void BeforeShow ()
	{
		base.BeforeShow ();
		// A zero-duration tween snaps the scroll view back to local y 0 each time the screen is
		// shown.
		LeanTween.moveLocalY (ScrollView, 0f, 0f);
	}

	public override void BeforeHide ()
	{
		base.BeforeHide ();
		// Stops the repeating check started in PassParams so it does not keep running after the
		// screen is hidden.
		CancelInvoke ("CheckFullAndEndTime");
	}

	/// <summary>
	/// A closed event gets a dialog naming the reason, checked in the same order as
	/// CheckFullAndEndTime. An open event is joined as a Reception event through the service.
	/// </summary>
	public void OnClickJoin ()
	{
		if (CheckFullAndEndTime ()) {
			if (!TimeHelper.InDate (MasterCRMEvent.StartDate, MasterCRMEvent.EndDate, null)) {
				SceneManager.Instance.ShowMessageDialog (" ", GameDefine.CRM_STATUS_IS_END);
			} else if (MasterCRMEvent.IsFullMemberReception) {
				SceneManager.Instance.ShowMessageDialog (" ", string.Format (GameDefine.CRM_STATUS_IS_FULL_19, MasterCRMEvent.NumberFullMember));
			}
			CheckCMRStatus ();
		} else {
			SF.Get<CRMService> ().JoinCRMEvent (MasterCRMEvent, MasterCRMEventType.Reception, (AppData.UserCRMEvent userEvent) => {
				UserCRMEvent = userEvent;
				CheckCMRStatus ();
				SceneManager.Instance.ShowMessageDialog (" ", GameDefine.CRM_JOINT);
			}, (int errorCode, string message) => {
				// Error code 10009 shows the ended message and 10008 shows the full message; other
				// codes show no dialog, but the status is refreshed in every failure case.
				switch (errorCode) {
				case 10009:
					SceneManager.Instance.ShowMessageDialog (" ", GameDefine.CRM_STATUS_IS_END);
					break;
				case 10008:
					SceneManager.Instance.ShowMessageDialog (" ", string.Format (GameDefine.CRM_STATUS_IS_FULL_19, MasterCRMEvent.NumberFullMember));
					break;
				}
				CheckCMRStatus ();
			});
		}
	}

	public void OnClickDownLoad () {
		if (CheckCanDownLoad ()) {
			// Opens the partner's register link through Unity's Application.OpenURL.
			Application.OpenURL (MasterCRMEvent.Partner.RegisterLink);
		} else {
			CheckDownLoad ();
		}
	}


	public  void OnClickBack() {
		SceneManager.Instance.SwitchBackState ();
	}

}
