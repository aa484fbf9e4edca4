/*
 * Drives the news dialog: a list of available news items, each expandable into a text detail panel
 * or, for HTML items, an Android web view. BeforeShow compares the available news against a cached
 * list and rebuilds item controllers one per frame only when they differ; IsLoadDone gates
 * IsReadyShow until that finishes. AfterShow computes each item's vertical offset from the item
 * rects the views register through OnAddItem, then sets isShow so clicks are accepted. Clicking
 * tweens the container to the item and grows its detail height, and OnHideDetail reverses this.
 * Scene input stays off during each tween and its completion callback turns it back on.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Foundation.Databinding.Model;
using System.Collections;
using System;
using TMPro;
using AppData;

[BasicView]
public class DialogNewsViewModel : DialogContext {

    public RectTransform webviewRect;
    public TextMeshProUGUI detailText;
    public Image banner;
    public GameObject bannerHolder;
    public GameObject EmptyText;
    public GameObject DetailPanel;
    public GameObject WebviewPanel;
    public GameObject ScrollBar;
    public ScrollRect scrollRectList;
    public ScrollRect scrollRectDetail;
	public RectTransform container;

    /// <summary>
    /// Container y the list tween is heading to: an item's offset when expanding, the saved
    /// lastPos.y when collapsing.
    /// </summary>
    private float targetSnap;

    private NewsService newsService = SF.Get<NewsService>();
    private UserPreferenceService userPreference = SF.Get<UserPreferenceService>();
    /// <summary>
    /// Item RectTransforms in the order views report them through OnAddItem; coorList holds the
    /// matching cumulative offsets by the same index.
    /// </summary>
    private List<RectTransform> rectList = new List<RectTransform>();
    private List<float> coorList = new List<float>();
    /// <summary>
    /// Cached copy of the last shown news list, used to decide whether items must be rebuilt.
    /// </summary>
    private List<MasterNews> listAll = new List<MasterNews>();

    public int durationForNew = 10;
    public float timeTween = 0.5f;
    public float snapSpeed = 15f;
    public float expandSpeed = 10f;

    private CanvasGroup _canvas;
    public float stepFadeAlpha = 0.05f;

    private bool isShow;
    private UnityEngine.UI.LayoutElement layout;

    private Vector3 lastPos;

    /// <summary>
    /// Item currently expanded or last expanded; OnHideDetail and AfterHide act on it.
    /// </summary>
    private NewsItemController curItem;
	private SoundAction curSoundItem;

	/// <summary>
	/// True until the first OnGetPositionList run, which shows a loading overlay only on that first
	/// show.
	/// </summary>
	private bool isInit = true;

    private bool IsLoadDone = false;
    /// <summary>
    /// Saves the newbie banner flag while a detail is open, because OnShowDetail hides the banner.
    /// </summary>
    private bool _backupIshowBannerNewbie;
    private bool _isShowBannerNewbie = false;


    public ObservableCollection<NewsItemController> listNewsItem = new ObservableCollection<NewsItemController>();

    private string details = string.Empty;
    /// <summary>
    /// Height the detail LayoutElement grows to on expand; collapse tweens it back to 0.
    /// </summary>
    private float sizeExpandDetail = 718;

    private string webviewUrl = string.Empty;
    private bool isUseWebview = false;

    private WebViewAndroid web;
    public DialogNewsViewModel()
    {
    }

    public override bool IsReadyShow
    {
        get
        {
            return IsLoadDone;
        }
    }


    /// <summary>
    /// Bindding IsShowBannerNewbie to xml
    /// </summary>
    public bool IsShowBannerNewbie
    {
        get
        {
            return _isShowBannerNewbie;
        }
        set
        {
            _isShowBannerNewbie = value;
            NotifyProperty("IsShowBannerNewbie", value);
        }
    }

    private string _bannerNewbieResourceId = string.Empty;
    /// <summary>
    /// Bindding BannerNewbieResourceID to xml
    /// </summary>
    public string BannerNewbieResourceID
    {
        get {
            return _bannerNewbieResourceId;
        }
        set {
            _bannerNewbieResourceId = value;
            NotifyProperty("BannerNewbieResourceID", value);
        }
    }


    public void OnClickItems(int index)
    {
        // Clicks are ignored until offsets are computed in OnGetPositionList and after BeforeHide
        // clears isShow.
        if (!isShow)
            return;
        

        if (listNewsItem.Count <= 0 || index < 0 || listNewsItem.Count <= index || listNewsItem[index] == null)
            return;

        this.curItem = listNewsItem[index];
        // The message type decides both the show path here and the hide path in OnHideDetail and
        // OnHideWebview.
        isUseWebview = curItem.MessageType == MessageTypeEnum.HTML;


        // Only a collapsed item expands; collapsing goes through OnHideDetail.
        if (!curItem.isExpand)
        {
            // List dragging is off while a detail is open; OnHideDetail and the next BeforeShow
            // turn it back on.
            scrollRectList.enabled = false;

            // Saved so closing the detail can return the list to where the user was.
            lastPos = this.container.transform.localPosition;
            // Moving the container y to this offset brings the item to the top; with heights 100
            // and 120 and spacing 10, the third item's offset is 240.
            targetSnap = coorList[index];

            var contentPanel = rectList[index].gameObject.transform.Find("ItemContent");
            var DetailPanel = contentPanel.transform.Find("DetailPanel").gameObject;

            curSoundItem = rectList[index].gameObject.GetComponent<SoundAction>();
            layout = DetailPanel.GetComponent<LayoutElement>();

            // Scene input stays off until the OnTweenBackground completion callback turns it back
            // on.
            SceneManager.Instance.MyPageRealScene.EventControl.enabled = false;
			 
            this.OnTweenList(this.container.transform.localPosition.y, targetSnap, this.timeTween);
            OnTweenBackground(layout.preferredHeight, sizeExpandDetail, timeTween);

            this.curItem.OnExpandDetail();
            OnShowDetail(curItem);
        }            
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();

        // The canvas is fetched once; the fade steps in BeforeShow and OnShowDetail are skipped if
        // it is missing.
        _canvas = DetailPanel.GetComponent<CanvasGroup>();

    }

    public void OnSpriteLoaded(Sprite sprite)
    {
       
    }

    public override void BeforeShow()
    {
        base.BeforeShow();

        // Makes IsReadyShow false until the list is ready again.
        IsLoadDone = false;

        if(_canvas != null)
        {
            _canvas.alpha = 0;
            _canvas.interactable = false;
            DetailPanel.SetActive(false);
        }

        if (WebviewPanel != null)
            WebviewPanel.SetActive(false);

        List<MasterNews> availableNews = newsService.GetAllNewsAvailable();
		// With no news the empty text is shown and the dialog is ready at once, skipping the
		// banner and list setup below.
		if (availableNews.Count == 0)
		{
			EmptyText.SetActive(true);
            IsLoadDone = true;
            return;
		}
		
        bool isInitList = false;

        // The list is rebuilt when the count differs or any Id differs at the same position; the
        // same Ids in the same order reuse the existing items.
        if (availableNews.Count != listAll.Count)
        {
            isInitList = true;
        }
        else
        {
            for (int i = 0; i < availableNews.Count; i++) {
                if (availableNews[i].Id != listAll[i].Id) {
                    isInitList = true;
                    break;
                }
            }
        }

        // Banner Newbie
		CommonResource commonEntity = SF.Get<MasterAppSettingService>().GetConfig<CommonResource>();
		if (commonEntity != null)
        {
			UserInfoService userInfoService = SF.Get<UserInfoService>();
			UserInfo userInfo = userInfoService.FindOne();

			// Players above the rank limit get no banner; otherwise both the resource id and the
			// link URL must be non-empty and not "0".
			if (userInfo.Rank > commonEntity.RankConditionBannerNewbie)
			{
                IsShowBannerNewbie = false;
            }
            else if (string.IsNullOrEmpty(commonEntity.BannerNewbieForNews) ||  string.Equals("0",commonEntity.BannerNewbieForNews) ||
                string.IsNullOrEmpty(commonEntity.BannerNewbieLinkURL) || string.Equals("0", commonEntity.BannerNewbieLinkURL))
			{
                IsShowBannerNewbie = false;
			}
			else
			{
                IsShowBannerNewbie = true;
                BannerNewbieResourceID = commonEntity.BannerNewbieForNews;
			}
		}
		else
		{
            IsShowBannerNewbie = false;
		}


        if (isInitList) {
            listAll.Clear();

			foreach (MasterNews item in availableNews)
			{
                listAll.Add(item);
			}

            rectList.Clear();
            listNewsItem.Clear();
            coorList.Clear();

            // IsLoadDone stays false until the coroutine has added every item.
            StartCoroutine(DelayInitNews());
	}
    else
    {
        // Nothing to rebuild, so the dialog is ready immediately.
        IsLoadDone = true;
    }
        // On later shows, reset to the top and re-enable scrolling, which an expanded item may
        // have left disabled.
        if (scrollRectList != null && !isInit) {
            scrollRectList.verticalNormalizedPosition = 1f;
            scrollRectList.enabled = true;
        }


        ScrollBar.SetActive(true);
    }

    private IEnumerator DelayInitNews()
    {
        for (int i = 0; i < listAll.Count; i++)
        {
            // One item is added per frame; the bound list creates its views, which report back
            // through OnAddItem.
            NewsItemController item = new NewsItemController(listAll[i]);
			item.IsShowNew = checkForNew(listAll[i]);
            item.Index = i;
            listNewsItem.Add(item);

            yield return null;
        }

        IsLoadDone = true;

    }

    public override void AfterShow()
    {
        base.AfterShow(); 

        StartCoroutine(OnGetPositionList());       
    }

    protected override IEnumerator ShowTransition()
    {
        yield return StartCoroutine(this.FadeIn());
    }

    protected override  IEnumerator HideTransition()
    {
        yield return StartCoroutine(this.FadeOut());
    }

    private IEnumerator OnGetPositionList()
    {

		if (isInit) {
			SceneManager.Instance.ShowLoading(true, true);
			int countNews = listNewsItem.Count;
			// Wait is 0.2 s per item, capped at 10 items: 4 items wait 0.8 s, and 15 items wait 2
			// s.
			yield return new WaitForSeconds(0.2f* (countNews > 10 ? 10 : countNews));
			SceneManager.Instance.HideLoading();
		}

        isInit = false;

		float gapCount = 0;
        // The first item's offset is 0; each later one adds the previous item's height plus the
        // layout spacing.
        coorList.Insert(0, gapCount);

		float spacing = container.gameObject.GetComponent<VerticalLayoutGroup> ().spacing;
		for(int i = 1; i < rectList.Count; i++)
		{
            // For heights 100 and 120 and spacing 10, the offsets come out as 0, 110, 240.
            gapCount += spacing + rectList[i-1].rect.height;
			coorList.Insert(i, gapCount);
		}

        isShow = true;
    }

    void OnShowDetail(NewsItemController item)
    {
        // The banner is hidden while a detail is open and restored from this backup in
        // OnHideDetail.
        _backupIshowBannerNewbie = IsShowBannerNewbie;
        IsShowBannerNewbie = false;
        if (!isUseWebview)
        {
        BannerId = item.MasterNews.BannerResourceId;
        Details = item.DetailContent;

        scrollRectDetail.verticalNormalizedPosition = 1f;

        DetailPanel.SetActive(true);
        } else
        {
            OnShowWebview(item.MasterNews.PageId.ToString());
            WebviewPanel.SetActive(true);

        }
        // Records the detail click and sends the same data as an analytics event named
        // COUNT_USER_CLICK.
        CountUserClickAction _cua = new CountUserClickAction(CountUserClickAction.ClickTargetTypeEnum.NEWS_DETAIL, item.MasterNews.Id);
        _cua.Write();

        GarveTec.LANBETOLogBuilder _b = new GarveTec.LANBETOLogBuilder();
        _b.SetName("COUNT_USER_CLICK").Append("click_target_type", _cua.ClickTargetType).Append("target_value", _cua.TargetValue).Append("raw_value", _cua.RawValue);
        GarveTec.LANBETOLog.LogEvent(_b);

        if (_canvas != null)
        {
            _canvas.alpha = 0;
            _canvas.interactable = true;

            // Fades the detail canvas from 0 to 1 over timeTween through OnUpdateAlpha.
            LeanTween.value(gameObject, 0, 1f, timeTween).setOnUpdate(OnUpdateAlpha);

            

        }

        ScrollBar.SetActive(false);
    }

    public void OnUpdateAlpha(float value)
    {
        _canvas.alpha = value;
    }

    public void OnHideDetail()
    {
        // Input stays off until the collapse tween's completion callback.
        SceneManager.Instance.MyPageRealScene.EventControl.enabled = false;

        scrollRectList.enabled = true;

        targetSnap = lastPos.y;
        IsShowBannerNewbie = _backupIshowBannerNewbie;
        this.OnTweenList(this.container.transform.localPosition.y, targetSnap, timeTween);
        // isExpand false means the completion does not mute the item's sound; it is unmuted just
        // below.
        OnTweenBackground(layout.preferredHeight, 0, timeTween,false);

        this.curItem.OnCollapseDetail();

        if (!isUseWebview)
        {
            DetailPanel.SetActive(false);
        } else {
            WebviewPanel.SetActive(false);
            OnHideWebview();
        }


        ScrollBar.SetActive(true);

        if (curSoundItem != null)
        {
            curSoundItem.isMute = false;
        }            
    }

    public void OnHideDetailComplete()
    {
        // Snaps the container straight to the position saved when the item was expanded.
        this.container.transform.localPosition = lastPos;

    }

    /// <summary>
    /// The optional action runs when the tween completes; without it the tween only updates the
    /// position.
    /// </summary>
    private void OnTweenList(float from, float to, float time, Action action = null)
    {
        if (action == null)
        {
            LeanTween.value(gameObject, from, to, time).setEase(LeanTweenType.easeOutQuad).setOnUpdate(OnUpdateTweenList);
        }
        else
        {
            LeanTween.value(gameObject, from, to, time).setEase(LeanTweenType.easeOutQuad).setOnUpdate(OnUpdateTweenList).setOnComplete(action);
        }
    }

    public void OnUpdateTweenList(float value)
    {
        this.container.transform.localPosition = new Vector3(this.container.transform.localPosition.x,value, this.container.transform.localPosition.z);
    }

    private void OnTweenBackground(float from, float to, float time, bool isExpand = true)
    {
        // No layout exists until an item has been clicked, so there is nothing to animate.
        if (layout == null)
            return;

        // The completion re-enables scene input on both expand and collapse, and mutes the item's
        // sound only on expand.
        LeanTween.value(gameObject, from, to, time).setEase(LeanTweenType.easeInOutQuad).setOnUpdate(OnUpdateTweenBackGround).setOnComplete((object newVal) =>
        {
            if(curSoundItem != null)
            {
                if (isExpand)
                    curSoundItem.isMute = true;               
            }

            SceneManager.Instance.MyPageRealScene.EventControl.enabled = true;
        });
    }

    public void OnUpdateTweenBackGround(float value)
    {
        layout.preferredHeight = value;
    }

    public void OnOpenInApp(string sceneName,string param)
    {
        // While BannerController.BlockLink is set, nothing opens and the dialog stays open.
        if( !BannerController.BlockLink )
        {
            BannerController.OnHandleOpenScene(sceneName, param);

            DialogCallBack(0);
        }
    }

    public void OnCloseNewsScene()
    {
        StorageHelper.Begin();
        // Saves the close time as the last read news time inside a Begin/Commit pair, then closes
        // with result 0.
        userPreference.SetLong(GameDefine.LAST_READ_NEWS_TIME, TimeHelper.CurrentTimeStamp());
        StorageHelper.Commit();
        DialogCallBack(0);
    }

    public bool checkForNew(MasterNews news)
    {
        // Adds DuringTimeNews minutes in milliseconds to UpdateDate, e.g. 30 minutes adds
        // 1,800,000; the item counts as new while whole minutes remain.
        long time = news.UpdateDate + CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne().DuringTimeNews * 60L * 1000L;
        return TimeHelper.RemainFullMinutes(time) > 0;
    }

    public void OnAddItem(GameObject gameOb)
    {
        rectList.Add(gameOb.GetComponent<RectTransform>());
    }


    public string Details
    {
        get { return details; }
        // Writes straight to the text component rather than through NotifyProperty.
        set { details = value;

            detailText.text = value;
        }
    }

    public string BannerId
    {
        set
        {
            // A non-empty id loads the sprite asynchronously and shows the banner in the callback;
            // an empty id hides it at once.
            if (!string.IsNullOrEmpty(value))
            {
                TextureManager.Instance.LoadResourceToSprite(value, (sprite) => {
                    banner.sprite = sprite;
                    IsShowBanner = true;
                });
            }
            else
            {
                IsShowBanner = false;
            }
        }
    }

    public bool IsShowBanner
    {
        set {
            // Calls SetActive only when the state actually changes.
            if(bannerHolder.activeSelf != value)
            {
                bannerHolder.SetActive(value);
            }
        }
    }


	public void OnClickBannerNewbie()
    {
		CommonResource commonEntity = SF.Get<MasterAppSettingService>().GetConfig<CommonResource>();
        Application.OpenURL(commonEntity.BannerNewbieLinkURL);
    }

    void OnShowWebview(string pageId)
    {
        // Scales from a 1136-unit reference height to screen pixels: a 2272-pixel-tall screen
        // gives ratio 2, and newWidth is the screen width in reference units.
        float ratio = 1;
        ratio = Screen.height / 1136f;

        float newWidth = 1136f / Screen.height * Screen.width;

        int leftMargin = (int)((webviewRect.anchoredPosition.x + newWidth/2) * ratio);
        int topMargin = (int)(webviewRect.anchoredPosition.y * ratio * -1);
        int rightMargin = (int)(webviewRect.sizeDelta.x * ratio);
        int bottomMargin = (int)(webviewRect.sizeDelta.y * ratio + Screen.height);

        // On this resolution the margins come from the rect's world corners projected through the
        // UI camera; right and bottom become the rect's pixel width and height.
        if (GameUtil.bIsIphoneX_Resolution)
        {
            Vector3[] corners = new Vector3[4];
            webviewRect.GetWorldCorners(corners);
            Vector3 botLeft = BaseRealScene.Instance.CameraUI.WorldToScreenPoint(corners[0]);
            Vector3 topLeft = BaseRealScene.Instance.CameraUI.WorldToScreenPoint(corners[1]);
            Vector3 topRight = BaseRealScene.Instance.CameraUI.WorldToScreenPoint(corners[2]);
            leftMargin = (int)botLeft.x;
            topMargin = (int)(Screen.height - topLeft.y);
            rightMargin = (int)(topRight.x - topLeft.x);
            bottomMargin = (int)(topLeft.y - botLeft.y);
        }

        webviewUrl = SettingHelper.SERVER_URL + string.Format("/web/page?id={0}&{1}", pageId, SettingHelper.WebParam());

        web = new WebViewAndroid();
        // Load errors are sent by name to ShowWebViewLoadError on the SceneManager's GameObject.
        web.SetCallbackError(SceneManager.Instance.gameObject.name, "ShowWebViewLoadError");
        web.SetMargins(leftMargin, topMargin, rightMargin, bottomMargin);
        web.LoadURL(webviewUrl);
        web.SetVisibility(true);
    }

    public override void AfterHide()
    {
        base.AfterHide();

        // Collapsing an expanded item here makes the next show start with the list collapsed.
        OnHideWebview();


        if (curItem != null && curItem.isExpand)
        {
            OnHideDetail();
        }
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
        // Blocks item clicks while the dialog hides.
        isShow = false;

        OnHideWebview();

    }

    private void OnHideWebview()
    {
        // The web view exists only if the last clicked item was HTML, since OnShowWebview is what
        // creates it.
        if (isUseWebview)
        {
            web.CloseWebView();
        }

    }
}
