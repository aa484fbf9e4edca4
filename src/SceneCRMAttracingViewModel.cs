/*
 * Drives the attracting screen for one CRM event. BeforeLoad sets the shared images from the
 * config. PassParams takes the event object, looks up the user's participation record, fills the
 * event images and end time, derives the status and starts a 30-second closed check. Joining goes
 * through the service as an Attracting event and then re-derives the status. BeforeHide stops the
 * repeating check.
 */
using UnityEngine;
using Foundation.Databinding;

using UnityEngine.EventSystems;
using UnityEngine.UI;


public class SceneCRMAttracingViewModel : SceneContext
{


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



	private string _imageBackGroundA;

	public string ImageBackGroundA {
		get{ return _imageBackGroundA; }
		set {
			_imageBackGroundA = value;
			NotifyProperty ("ImageBackGroundA", _imageBackGroundA); 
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
	/// Status panel and join button are toggled as opposites by the status checks.
	/// </summary>
	public GameObject CRMStatus;
	public GameObject Joint;

	public GameObject endTime;

	public GameObject ScrollView1;

	/// <summary>
	/// Set only by PassParams from a single argument; the status methods read it without a null
	/// check.
	/// </summary>
	AppData.MasterCRMEvent MasterCRMEvent;
	/// <summary>
	/// The user's participation record; null means the user has not joined, so the join button is
	/// shown.
	/// </summary>
	AppData.UserCRMEvent UserCRMEvent;

	public SceneCRMAttracingViewModel()
	{
		
	}


	/// <summary>
	/// Sets the two banners and the background that all attracting events share.
	/// </summary>
	public override void BeforeLoad ()
	{
		base.BeforeLoad ();

		AppData.MasterCRMConfig masterCRMConfig = CRUDFactory.GetCRUDByModel<AppData.MasterCRMConfig> ().FindOne ();
		if (masterCRMConfig != null) {
			ImageBannerA2 = masterCRMConfig.ImageEventAttracingA;
			ImageBannerB = masterCRMConfig.ImageEventAttracingB;
			ImageBackGroundA = masterCRMConfig.ImageEventAttracingBackGroundA;
		}
	}

	public override void PassParams (params object[] args)
	{
		base.PassParams (args);

		if (args != null && args.Length == 1) {
			// Unlike the reception screen, only an event object is accepted here, not an id.
			MasterCRMEvent = (AppData.MasterCRMEvent)args [0];

			var crmService = SF.Get<CRMService> ();
			UserCRMEvent = crmService.FindById (MasterCRMEvent.Id);

			ImageIntro = MasterCRMEvent.ImageIdAttracing;
			ImageBannerA = MasterCRMEvent.ImageBanner1Attracing;
			ImageBot = MasterCRMEvent.ImageNoteAttracing;

			EndTime = SceneCRMTopViewModel.CRMEndTimeFormat (MasterCRMEvent.EndDate);
			endTime.SetActive (!string.IsNullOrEmpty (EndTime));

			CheckCMRStatus ();
			// Unity repeats the closed check every 30 seconds after a 30-second delay, refreshing
			// the panel when the event ends or fills.
			InvokeRepeating ("CheckFullAndEndTime", 30f, 30f);
		}
		// Runs whether or not the arguments matched, snapping the scroll view to local y 0 with no
		// animation.
		LeanTween.moveLocalY (ScrollView1, 0f, 0f);
	}

	/// <summary>
	/// Closed events return early with the message already set; otherwise the status panel or the
	/// join button is shown depending on whether the user has a record.
	/// </summary>
	public void CheckCMRStatus ()
	{
		if (CheckFullAndEndTime ()) {
			return;
		}

		if (UserCRMEvent != null) {
			CRMStatus.SetActive (true);
			Joint.SetActive (false);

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
	}

	/// <summary>
	/// Ended takes priority over full, so an event that is both shows the ended message. Fullness
	/// is read from the reception-full flag and its member count.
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

	public override void BeforeHide ()
	{
		base.BeforeHide ();
		// Cancels the repeating check started in PassParams.
		CancelInvoke ("CheckFullAndEndTime");
	}

	/// <summary>
	/// A closed event only gets a dialog when it has ended; a full event just has its status
	/// refreshed without a dialog.
	/// </summary>
	public void OnClickJoin ()
	{
		if (CheckFullAndEndTime ()) {
			if (!TimeHelper.InDate (MasterCRMEvent.StartDate, MasterCRMEvent.EndDate, null)) {
				SceneManager.Instance.ShowMessageDialog (" ", GameDefine.CRM_STATUS_IS_END);
			}
			CheckCMRStatus ();
		} else {
			// On success the new record replaces the old one before the status is re-derived and
			// the joined message is shown.
			SF.Get<CRMService> ().JoinCRMEvent (MasterCRMEvent, MasterCRMEventType.Attracting, (AppData.UserCRMEvent userEvent) => {
				UserCRMEvent = userEvent;
				CheckCMRStatus ();
				SceneManager.Instance.ShowMessageDialog (" ", GameDefine.CRM_JOINT);
			}, (int errorCode, string message) => {
				// Error code 10009 shows the ended message and 10008 the full message; other codes
				// only refresh the status.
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


	public  void OnClickBack() {
		// Returns to whichever scene state was active before this one.
		SceneManager.Instance.SwitchBackState ();
	}

}
