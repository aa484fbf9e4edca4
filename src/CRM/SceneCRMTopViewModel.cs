/*
 * Drives the CRM top screen, which has three tabs: current events, ended or full events, and
 * attracting events. PassParams selects a tab and then CheckData fills the three bound lists from
 * the CRM service. Selecting an entry switches to the reception or attracting scene and passes the
 * chosen event object along. CRMEndTimeFormat is static and is shared with both event scenes for
 * their end-time text.
 */
using UnityEngine;
using System;

using Foundation.Databinding;
using Foundation.Databinding.View;

using System.Collections.Generic;

using UnityEngine.UI;
using Foundation.Databinding.Model;

namespace CRM
{
	/// <summary>
	/// One list entry: the image to show, a label (an end time or a reason text), and the event
	/// handed on when the entry is clicked.
	/// </summary>
	public class CRMEvent{
		public string ImageEvent;
		public string EndTime;
		public AppData.MasterCRMEvent MasterCRMEvent;

		public CRMEvent(string imageEvent, string endTime, AppData.MasterCRMEvent masterCRMEvent){
			ImageEvent = imageEvent;
			EndTime = endTime;
			MasterCRMEvent = masterCRMEvent;
		}
	}


}

public class SceneCRMTopViewModel : SceneContext
{
	/// <summary>
	/// The three lists feed the current, ended and attracting tabs respectively.
	/// </summary>
	public ObservableCollection<CRM.CRMEvent> listCurrentEvent = new ObservableCollection<CRM.CRMEvent>();
	public ObservableCollection<CRM.CRMEvent> listEndEvent = new ObservableCollection<CRM.CRMEvent>();
	public ObservableCollection<CRM.CRMEvent> listAppGetUser = new ObservableCollection<CRM.CRMEvent>();

	public GameObject Tab1;
	public GameObject Tab2;
	public GameObject Tab3;

	public GameObject Tab1CurrentEvent;
	public GameObject Tab2EndEvent;
	public GameObject Tab3App;

	public Scrollbar scrollBar1;
	public Scrollbar scrollBar2;
	public Scrollbar scrollBar3;


	protected override FooterButtonType ActiveFooterButton {
		get {
			return FooterButtonType.HOME;
		}
	}

	private string _imageTopBanner;

	public string ImageTopBanner {
		get{ return _imageTopBanner; }
		set {
			_imageTopBanner = value;
			NotifyProperty ("ImageTopBanner", _imageTopBanner); 
		}
	}	

	public SceneCRMTopViewModel ()
	{

	}

	/// <summary>
	/// Write-only; setting it switches the visible tab immediately.
	/// </summary>
	public int CurrentTab {
		set {
			CheckCurrentTap (value);
		}
	}

	/// <summary>
	/// For tab 2, Tab2 becomes active and its list slides to x 0 over 0.25 seconds, while the other
	/// two lists jump to x 1000 with no animation. Any value other than 1 to 3 hides all three
	/// tabs.
	/// </summary>
	public void CheckCurrentTap(int tab) {
		Tab1.SetActive (tab == 1);
		Tab2.SetActive (tab == 2);
		Tab3.SetActive (tab == 3);

		LeanTween.moveLocalX (Tab1CurrentEvent, tab == 1 ? 0 : 1000, tab == 1 ? 0.25f : 0f);
		LeanTween.moveLocalX (Tab2EndEvent, tab == 2 ? 0 : 1000, tab == 2 ? 0.25f : 0f);
		LeanTween.moveLocalX (Tab3App, tab == 3 ? 0 : 1000, tab == 3 ? 0.25f : 0f);
	}

	public override void BeforeLoad ()
	{
		base.BeforeLoad ();

		AppData.MasterCRMConfig masterCRMConfig = CRUDFactory.GetCRUDByModel<AppData.MasterCRMConfig> ().FindOne ();
		if (masterCRMConfig != null) {
			ImageTopBanner = masterCRMConfig.ImageTop;
		}
	}

	public override void PassParams (params object[] args)
	{
		base.PassParams (args);

		if (args != null && args.Length > 0) {
			// The first argument's ToString must parse as an integer, or int.Parse throws a
			// FormatException; with no arguments the first tab is used.
			CurrentTab = int.Parse(args[0].ToString());
		} else {
			CurrentTab = 1;
		}	

		CheckData ();
	}

	public override void AfterShow ()
	{
		base.AfterShow ();
		// All three scrollbars are set to value 1 after the screen is shown, whichever tab is
		// active.
		scrollBar1.value = 1f;
		scrollBar2.value = 1f;
		scrollBar3.value = 1f;
	}

	public	void CheckData (){
		var crmService = SF.Get<CRMService> ();
		List<AppData.MasterCRMEvent> list_event = crmService.ListAvailableEvent ();
		// The list is rebuilt each time from the latest service data.
		if (list_event != null) {
			// Clearing happens only when the service returns a list, so a null result keeps the
			// previous entries.
			listCurrentEvent.Clear ();
			for (int i = 0; i < list_event.Count; i++) {
				listCurrentEvent.Add (new CRM.CRMEvent (list_event [i].ImageIdReception, CRMEndTimeFormat (list_event [i].EndDate), list_event [i]));
			}
		}
		List<AppData.MasterCRMEvent> list_end_event = crmService.ListFullEvent ();
		if (list_end_event != null) {
			listEndEvent.Clear ();
			for (int i = 0; i < list_end_event.Count; i++) {
				// The ended tab's label says whether the event closed because its rewards ran out
				// or because it reached full membership.
				listEndEvent.Add (new CRM.CRMEvent (list_end_event [i].ImageIdReception, crmService.IsFullReward(list_end_event[i]) ? GameDefine.CRM_FULL_REWARD : GameDefine.CRM_FULL_MEMBER, list_end_event [i]));
			}
		}
		List<AppData.MasterCRMEvent> list_Attracting_event = crmService.ListAttractingEvent ();
		if (list_Attracting_event != null) {
			listAppGetUser.Clear ();
			for (int i = 0; i < list_Attracting_event.Count; i++) {
				// Attracting entries use their own image and have no end-time text.
				listAppGetUser.Add (new CRM.CRMEvent (list_Attracting_event [i].ImageIdAttracing, string.Empty, list_Attracting_event [i]));
			}
		}
	}

	public void OnClickHome () {
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
	}

	public void OnClickCRMReception(BindingContext CRMEvent) {
		CRM.CRMEvent crmEvent = ((CRM.CRMEvent)CRMEvent.DataInstance);
		// The event object is passed directly, which the reception scene's PassParams accepts
		// without a lookup.
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_CRM_RECEPTION, crmEvent.MasterCRMEvent);
	}

	public void OnClickCRMAttacing(BindingContext CRMEvent) {
		CRM.CRMEvent crmEvent = ((CRM.CRMEvent)CRMEvent.DataInstance);
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_CRM_ATTRACING, crmEvent.MasterCRMEvent);
	}

	/// <summary>
	/// Returns an empty string for a zero or negative end date; callers hide their end-time object
	/// when the string is empty.
	/// </summary>
	public static string CRMEndTimeFormat (long endTime)
	{
		string endTimeStr = string.Empty;
		if (endTime > 0) {
			DateTime dateTime = TimeHelper.ConvertTickToDayTimeJP (endTime);
			// The format string receives year, month, day, hour and minute as arguments 0 to 4,
			// taken from the converted time.
			endTimeStr = string.Format (GameDefine.CRM_END_TIME_FORMAT, dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute);
		}
		return endTimeStr;
	}

}
