/*
 * Dialog showing the arena's time slots and a banner that matches the arena state. BeforeLoad
 * picks the current, next and ended banner ids, using the offline set whenever an offline season
 * exists. PassParams reads the ShowPvP flag, fills listTime from the arena service, and chooses
 * the banner, the button text and which of the InTime and NextTime markers are visible. While
 * missing user season data is fetched, it holds IsReadyShow false. BeforeShow sizes the schedule
 * to the number of slots, and a coroutine then aligns the visible marker with the first time text
 * that OnAddItem collected.
 */
using UnityEngine;
using UnityEngine.UI;
using Foundation.Databinding;
using Foundation.Databinding.Model;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using TMPro;

public class DialogGachiTimeViewModel : DialogContext
{
    public LayoutElement TimeSchedule;

    public GameObject InTime;
    public GameObject NextTime;
    /// <summary>
    /// Index from CheckNextGachiTime; a negative value means no upcoming slot. PassParams and
    /// DelaySetTextPosition use the NextTime marker only when it is zero or more and ShowPvP is
    /// false.
    /// </summary>
    private int nextIndex;
    public ObservableCollection<string> listTime = new ObservableCollection<string>();
    /// <summary>
    /// Text components collected by OnAddItem; only the first entry is read, as the vertical anchor
    /// for the InTime or NextTime marker.
    /// </summary>
    public List<TextMeshProUGUI> listStringTime = new List<TextMeshProUGUI>();
    private ArenaService gachiService = SF.Get<ArenaService> ();
    private ArenaOfflineService gachiOfflineService = SF.Get<ArenaOfflineService>();

    [SerializeField]
    private bool _showPvP;
    public bool ShowPvP {
        get{ return _showPvP;}
        set {
            _showPvP = value;
            NotifyProperty ("ShowPvP", value);
        }
    }

    [SerializeField]
    private string _imageBanner = String.Empty;
	 
    public string ImageBanner {
        get{ return _imageBanner;}
        set {
            _imageBanner = value;
            NotifyProperty ("ImageBanner", value);
        }
    }
    [SerializeField]
    private string _btnText = String.Empty;

    public string BtnText {
        get{ return _btnText;}
        set {
            _btnText = value;
            NotifyProperty ("BtnText", value);
        }
    }
    [SerializeField]
    private bool _showTextTime;
    public bool ShowTextTime {
        get{ return _showTextTime;}
        set {
            _showTextTime = value;
            NotifyProperty ("ShowTextTime", value);
        }
    }

    [SerializeField]
    private bool _showEndTime;
    public bool ShowEndTime {
        get{ return _showEndTime;}
        set {
            _showEndTime = value;
            NotifyProperty ("ShowEndTime", value);
        }
    }

    [SerializeField]
    private bool _isShowCloseOnly;
    public bool IsShowCloseOnly {
        get{ return _isShowCloseOnly;}
        set {
            _isShowCloseOnly = value;
            NotifyProperty ("IsShowCloseOnly", value);
        }
    }



    private string curBanner;
    private string nextBanner;
    private string endBanner;

    public override void BeforeLoad ()
    {
        base.BeforeLoad ();
        var setting = CRUDFactory.GetCRUDByModel<AppData.MasterAppSetting> ().FindOne ();
        // The offline banner set wins whenever an offline season exists, even if an online season
        // is also running.
        if (gachiOfflineService.GetCurrentSeason() != null)
        {
            curBanner = setting.ImageCurrentGachi1vs1IdOffline;
            nextBanner = setting.ImageNextGachi1vs1IdOffline;
            endBanner = setting.ImageNoneGachi1vs1IdOffline;
        }
        else
        {
            curBanner = setting.ImageCurrentGachi1vs1Id;
            nextBanner = setting.ImageNextGachi1vs1Id;
            endBanner = setting.ImageNoneGachi1vs1Id;
        }
    }

    /// <summary>
    /// Reported through IsReadyShow; PassParams sets it and may clear it until the user season
    /// request answers.
    /// </summary>
    bool _isReadyShow = false;

    public override bool IsReadyShow {
        get {
            return _isReadyShow;
        }
    }

    public override void PassParams (params object[] args)
    {
        base.PassParams (args); 
        listTime.Clear ();
        listStringTime.Clear ();
        if (args != null && args.Length > 0) {
            // Only args[0] is read; its text goes through Boolean.Parse, so a bool or strings such
            // as "True" or "false" work and any other text throws.
            ShowPvP = Boolean.Parse (args [0].ToString ());
        }
        // NextTime starts hidden on every pass and is only turned back on by the next-slot check
        // below.
        NextTime.SetActive (false);
        _isReadyShow = true;
        if (gachiService.GetCurrentSeason(false) != null || gachiOfflineService.GetCurrentSeason() != null) {
            // Readiness is held back only when the online season exists and has no user season
            // data yet. The success and failure callbacks both set it true again, so a failed
            // fetch still lets the dialog show.
            if (gachiService.GetCurrentSeason(false) != null && gachiService.isNoDataCurrentUserSeason()) {
                _isReadyShow = false;
                gachiService.GetCurrentUserSeason(delegate(AppData.UserArenaSeason _) {
                    _isReadyShow = true;
                }, delegate(APIBase<Dictionary<string, object>> _) {
                    _isReadyShow = true;
                });
            }
            // The list always comes from the online arena service, even when only an offline
            // season exists.
            foreach (string time in gachiService.GetListGachiTime(true))
            {
                listTime.Add(time);
            }

            // The placeholder keeps the list from being empty, which also sends it into the
            // single-entry end state below.
            if (listTime.Count == 0) {
                listTime.Add(GameDefine.TIME_OUT_PVP);
            }

            if (ShowPvP) {
                InTime.SetActive (true);
                ImageBanner = curBanner;
            } else {
                InTime.SetActive (false);
                ImageBanner = nextBanner;
            }
            nextIndex = gachiService.CheckNextGachiTime(true);
            if (nextIndex >= 0 && !ShowPvP) {
                NextTime.SetActive (true);
            } 
            // One entry means either a single real slot or the TIME_OUT_PVP placeholder. Both get
            // the ended banner, the last-result button and no markers, overriding the choices made
            // above.
            if(listTime.Count == 1){
                ShowTextTime = false;
                ImageBanner = endBanner;
                BtnText = GameDefine.LAST_RESULT;
                ShowEndTime = true;
                InTime.SetActive (false);
                NextTime.SetActive (false);
            } else {
                ShowTextTime = true;    
                ShowEndTime = false;
                BtnText = GameDefine.SEE_REWARD;
            }
        } else {
            // With neither an online nor an offline season, the dialog shows the ended state.
            ShowEndTime = true; 
            ShowTextTime = false;
            ImageBanner = endBanner;
            BtnText = GameDefine.LAST_RESULT;
            InTime.SetActive (false);
            NextTime.SetActive (false);
        }
    }
    public override void BeforeShow ()
    {
        base.BeforeShow ();
        // Two or fewer slots fit the base height of 170; each extra slot adds 42, so five slots
        // give 170 + 42 * 3 = 296.
        if (listTime.Count <= 2) {            
            TimeSchedule.minHeight = 170;
        } else {            
            TimeSchedule.minHeight = 170 + 42 * (listTime.Count - 2);
        }

        StartCoroutine(DelaySetTextPosition());
    }
 
    private IEnumerator DelaySetTextPosition()
    {
        // Waiting until the end of the frame lets layout place the time texts before their
        // positions are read.
        yield return new WaitForEndOfFrame();
        if(gameObject != null)
        {
            if (listStringTime.Count > 0 && listStringTime[0] != null)
            {
                if (ShowPvP)
                {
                    // Only y is copied from the first time text; x is kept and z is forced to 0.
                    InTime.transform.position = new Vector3(InTime.transform.position.x, listStringTime[0].transform.position.y, 0);
                }
                else if (nextIndex >= 0 && !ShowPvP)
                {
                    NextTime.transform.position = new Vector3(NextTime.transform.position.x, listStringTime[0].transform.position.y, 0);
                }
            }
            // Only the close button is offered unless the InTime marker is visible. After
            // PassParams that means ShowPvP is true and more than one slot exists.
            if (InTime.activeSelf)
            {
                IsShowCloseOnly = false;
            }
            else
            {
                IsShowCloseOnly = true;
            }
        }
    }      
    public void OnAddItem(GameObject obj)
    {
        // The child index follows the current list length, so with three strings in listTime the
        // child at index 2 receives the third string. That text is then added to listStringTime.
        var listText = obj.transform.GetChild(listTime.Count - 1).gameObject;
        var textItem = listText.GetComponent<TextMeshProUGUI> ();
        textItem.text = listTime [listTime.Count - 1];
        listStringTime.Add(textItem);

    }
    public void OnCloseDialog() {  
        DialogCallBack (CONTEXT_BUTTON.BUTTON_1);
    }

    /// <summary>
    /// BUTTON_2 is reported before switching. The online arena scene is preferred, and with no
    /// season at all only the callback happens.
    /// </summary>
    public void OnSwitchToArena(){
        DialogCallBack (CONTEXT_BUTTON.BUTTON_2);
        if (gachiService.GetCurrentSeason(false) != null) {
            SceneManager.Instance.SwitchState (ContextEnum.SCENE_GACHI_MODE);
        } else if (gachiOfflineService.GetCurrentSeason() != null) {
            SceneManager.Instance.SwitchState (ContextEnum.SCENE_GACHI_MODE_OFFLINE);
        }
    }

    public override void AfterHide ()
    {
        base.AfterHide ();      
        // listStringTime is not cleared here; PassParams clears both lists on the next showing.
        listTime.Clear ();    
    }
}
