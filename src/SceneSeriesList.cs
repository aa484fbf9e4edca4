/*
 * Shows a user's collection series as a grid with gold, silver and bronze tallies, a sort toggle
 * and a rotating completion status line. BeforeLoad requests fifteen shared sprites whose
 * callbacks fill _cacheLoadResource and raise totalLoadDone. LoadUI and LoadSeriAction poll every
 * half second until that count matches the request list before reading the cache. PassParams
 * resets state, then takes the list either locally for the own view or from the collection service
 * for another user. LoadSeriAction turns the list into the bound ListCollectionItem, padded to
 * full rows, and then marks the scene ready. A self-restarting coroutine drives the blink cycle on
 * the status text and on every item registered through OnAddItem.
 */
using AppData;
using Foundation;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class SceneSeriesList : SceneContext
{
	private CollectionRewardService _collectionRewardService = SF.Get<CollectionRewardService>();

	private MasterCollectionConfig collectionConfig = SF.Get<CollectionRewardService>().CollectionConfig;

	private string _goldSummary;

	private string _silverSummary;

	private string _bronzeSummary;

	private string _sortText;

	private List<UserCollectionReward> _lstUserCollection;

	private SortCollectionTypeEnum _sortCollectionSumary;

	private bool _isMyself;

	private string _viewUserId;

	private bool _isReadyShow;

	private ViewMode _viewMode;

	private const int MIN_COLLECTION_PER_SCENE = 9;

	private const int COLLECTION_PER_ROW = 3;

	private int _totalBronze;

	private int _totalSilver;

	private int _totalGold;

	private int _totalNormalComplete;

	private int _totalFullComplete;

	private bool _isStartBlink;

	private bool _isBlink;

	/// <summary>
	/// Alternates between 0 and 1 on each pass of OnIntervalStatus.
	/// </summary>
	private int StartAnimIndex;

	public Animator blinkAnimator;

	public TextMeshProUGUI CompleteStatus;

	public Image bronzeQuantityImage;

	public Image silverQuantityImage;

	public Image goldQuantityImage;

	/// <summary>
	/// Count of sprite callbacks received. Reaching ListResourceIdLoad.Count is the only signal
	/// that the cache is complete.
	/// </summary>
	private int totalLoadDone;

	private List<string> ListResourceIdLoad;

	/// <summary>
	/// The bound grid contents. Trailing null entries pad the last row, so consumers must accept
	/// nulls.
	/// </summary>
	public ObservableCollection<UserCollectionReward> ListCollectionItem = new ObservableCollection<UserCollectionReward>();

	/// <summary>
	/// Item objects registered through OnAddItem; the blink methods reach each one's
	/// CollectionItemControl through its BindingContext.
	/// </summary>
	private List<GameObject> curListGameObj = new List<GameObject>();

	/// <summary>
	/// Status lines that OnUpdateBlinkStatus rotates through the CompleteStatus label, one line per
	/// blink cycle.
	/// </summary>
	public List<string> CompleteStatusText = new List<string>();

	public ScrollRectThreshold scrollRect;

	/// <summary>
	/// Vertical scroll position restored after loading. The value 1 (top) skips the restore.
	/// </summary>
	public float LastScrollValue;

	public Dictionary<string, Sprite> _cacheLoadResource = new Dictionary<string, Sprite>();

	/// <summary>
	/// Number of items LoadSeriAction adds before yielding a frame.
	/// </summary>
	private int _block = 3;

	private int _tempBlock;

	/// <summary>
	/// Index of the next CompleteStatusText entry to show.
	/// </summary>
	private int TRIndex;

	/// <summary>
	/// Handle of the currently scheduled blink iteration. It is replaced on every restart so it can
	/// be stopped.
	/// </summary>
	private IEnumerator intervalUpdateStatus;

	public string GoldSummary
	{
		get
		{
			return this._goldSummary;
		}
		set
		{
			this._goldSummary = value;
			this.NotifyProperty("GoldSummary", this._goldSummary);
		}
	}

	public string SilverSummary
	{
		get
		{
			return this._silverSummary;
		}
		set
		{
			this._silverSummary = value;
			this.NotifyProperty("SilverSummary", this._silverSummary);
		}
	}

	public string BronzeSummary
	{
		get
		{
			return this._bronzeSummary;
		}
		set
		{
			this._bronzeSummary = value;
			this.NotifyProperty("BronzeSummary", this._bronzeSummary);
		}
	}

	public string SortText
	{
		get
		{
			return this._sortText;
		}
		set
		{
			this._sortText = value;
			this.NotifyProperty("SortText", this._sortText);
		}
	}

	public List<UserCollectionReward> LstUserCollection
	{
		get
		{
			return this._lstUserCollection;
		}
		set
		{
			this._lstUserCollection = value;
			this.NotifyProperty("LstUserCollection", this._lstUserCollection);
		}
	}

	public SortCollectionTypeEnum SortCollectionSumary
	{
		get
		{
			return this._sortCollectionSumary;
		}
		// Besides storing the mode, the setter sets the matching label in SortText. The property
		// itself raises no change notification.
		set
		{
			this._sortCollectionSumary = value;
			switch (value)
			{
			case SortCollectionTypeEnum.NORMAL:
				this.SortText = GameDefine.SORT_DEFAULT;
				break;
			case SortCollectionTypeEnum.COMPLETE:
				this.SortText = GameDefine.SORT_PROGRESS;
				break;
			case SortCollectionTypeEnum.TYPE:
				this.SortText = GameDefine.SORT_TYPE;
				break;
			}
		}
	}

	public bool IsMyself
	{
		get
		{
			return this._isMyself;
		}
		set
		{
			this._isMyself = value;
			this.NotifyProperty("IsMyself", this._isMyself);
		}
	}

	public string ViewUserId
	{
		get
		{
			return this._viewUserId;
		}
		set
		{
			this._viewUserId = value;
			this.NotifyProperty("ViewUserId", this._viewUserId);
		}
	}

	public override bool IsReadyShow
	{
		get
		{
			// Stays false until the list is built, the remote fetch fails, or there is no list to
			// fetch.
			return this._isReadyShow;
		}
	}

	protected override FooterButtonType ActiveFooterButton
	{
		get
		{
			return FooterButtonType.HOME;
		}
	}

	public override void BeforeLoad()
	{
		base.BeforeLoad();
		// Fifteen config sprite ids. Their callbacks must all arrive before LoadUI or
		// LoadSeriAction can proceed.
		this.ListResourceIdLoad = new List<string>
		{
			this.collectionConfig.BronzeQuantityIcon,
			this.collectionConfig.SilverQuantityIcon,
			this.collectionConfig.GoldQuantityIcon,
			this.collectionConfig.NoneFrameId,
			this.collectionConfig.LimitBadgeId,
			this.collectionConfig.BronzeFrameId,
			this.collectionConfig.BronzeBgImageId,
			this.collectionConfig.BronzeProgressImageId,
			this.collectionConfig.SilverFrameId,
			this.collectionConfig.SilverBgImageId,
			this.collectionConfig.SilverProgressImageId,
			this.collectionConfig.GoldFrameId,
			this.collectionConfig.GoldBgImageId,
			this.collectionConfig.NormalCompleteProgressImageId,
			this.collectionConfig.FullCompleteProgressImageId
		};
		for (int i = 0; i < this.ListResourceIdLoad.Count; i++)
		{
			string resId = this.ListResourceIdLoad[i];
			// resId is declared inside the loop, so each callback stores its sprite under its own
			// id rather than the last one.
			TextureManager.Instance.LoadResourceToSprite(resId, delegate(Sprite sprite)
			{
				this.SaveCache(resId, sprite);
			}, false);
		}
	}

	/// <summary>
	/// Expected args: a ViewMode, an optional SortCollectionTypeEnum, an optional user id, and an
	/// optional boxed float scroll value. The unboxing casts throw if the types differ, for example
	/// a boxed double at index 3.
	/// </summary>
	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		this.ResetScene();
		// The escape handler is added on every PassParams call and removed only in AfterHide.
		BaseRealScene.Instance.OnEscape += new BaseRealScene.EscapeDelegate(this.BackClick);
		base.OnBtnBackClick = new Action(this.BackClick);
		if (args != null && args.Length > 0)
		{
			this._viewMode = (ViewMode)args[0];
			this.IsMyself = (this._viewMode == ViewMode.Myselft);
			if (args.Length > 1)
			{
				this.SortCollectionSumary = (SortCollectionTypeEnum)args[1];
			}
			if (args.Length > 2)
			{
				this.ViewUserId = args[2].ToString();
			}
			if (args.Length > 3)
			{
				this.LastScrollValue = (float)args[3];
			}
		}
		// The own view builds the list synchronously from the service. Another user's list arrives
		// through the success or fail callback. With neither, the scene is ready at once and stays
		// empty.
		if (this.IsMyself)
		{
			SceneManager.Instance.ShowLoading(true, true);
			this.LstUserCollection = this._collectionRewardService.GetListMyUserCollection(this.SortCollectionSumary);
			base.StartCoroutine(this.LoadSeriAction(true));
		}
		else if (!string.IsNullOrEmpty(this.ViewUserId))
		{
			SceneManager.Instance.ShowLoading(true, true);
			this._collectionRewardService.GetCustomerCollectionReward(this.ViewUserId, new Action<List<UserCollectionReward>>(this.OnGetCollectionRewardSuccess), new Action<int, string>(this.OnGetCollectionRewardFail));
		}
		else
		{
			this._isReadyShow = true;
		}
		// Removing the handler before adding it keeps exactly one help subscription across
		// repeated PassParams calls.
		base.OnBtnHelpClick -= new Action(this.OnClickHelpBtn);
		base.OnBtnHelpClick += new Action(this.OnClickHelpBtn);
		// Help opens automatically while the stored flag is false or absent.
		if (!SF.Get<UserPreferenceService>().GetBool(GameDefine.HELP_LIST_SERIES_VALUE_KEY, false))
		{
			this.OnClickHelpBtn();
		}
	}

	public override void BeforeShow()
	{
		base.BeforeShow();
		base.StartCoroutine(this.LoadUI());
		if (!this._isStartBlink)
		{
			this.StartBlinkPatern();
		}
	}

	public void OnAddItem(GameObject obj)
	{
		if (!this.curListGameObj.Contains(obj))
		{
			this.curListGameObj.Add(obj);
		}
	}

	/// <summary>
	/// Waits for the shared sprite cache, then applies the three tally icons.
	/// </summary>
	private IEnumerator LoadUI()
	{
		while (this.totalLoadDone < this.ListResourceIdLoad.Count)
		{
			yield return new WaitForSeconds(0.5f);
		}
		this.OnSpriteLoaded(this.bronzeQuantityImage, this._cacheLoadResource[this.collectionConfig.BronzeQuantityIcon]);
		this.OnSpriteLoaded(this.silverQuantityImage, this._cacheLoadResource[this.collectionConfig.SilverQuantityIcon]);
		this.OnSpriteLoaded(this.goldQuantityImage, this._cacheLoadResource[this.collectionConfig.GoldQuantityIcon]);
		yield break;
	}

	/// <summary>
	/// Rebuilds the grid and the counters from LstUserCollection. isReBinding controls whether the
	/// tallies and status text are republished. Sorting passes false, so the summaries stay as they
	/// were.
	/// </summary>
	private IEnumerator LoadSeriAction(bool isReBinding = true)
	{
		this._totalBronze = 0;
		this._totalGold = 0;
		this._totalSilver = 0;
		this._totalNormalComplete = 0;
		this._totalFullComplete = 0;
		this.ListCollectionItem.Clear();
		while (this.totalLoadDone < this.ListResourceIdLoad.Count)
		{
			yield return new WaitForSeconds(0.5f);
		}
		// Completion counts come from every series, but the medal tallies count only series that
		// have families.
		foreach (UserCollectionReward userColl in this.LstUserCollection)
		{
			if (userColl.SeriesCollectedResult == CollectedTypeEnum.NORMAL_COMPLETE)
			{
				this._totalNormalComplete++;
			}
			else if (userColl.SeriesCollectedResult == CollectedTypeEnum.FULL_COMPLETE)
			{
				this._totalFullComplete++;
			}
			if (userColl.MasterCollectionReward.ListFamily.Count != 0)
			{
				float percentProgress = userColl.PercentProgress;
				// Any non-NONE result counts as gold. Otherwise progress up to 0.5 is bronze and
				// above it is silver; for example 0.5 is bronze and 0.51 is silver.
				if (userColl.SeriesCollectedResult != CollectedTypeEnum.NONE)
				{
					this._totalGold++;
				}
				else if (percentProgress <= 0.5f)
				{
					this._totalBronze++;
				}
				else
				{
					this._totalSilver++;
				}
			}
			// The coroutine yields one frame each time three more items have been added, spreading
			// large lists over several frames.
			this._tempBlock++;
			this.ListCollectionItem.Add(userColl);
			if (this._tempBlock == this._block)
			{
				this._tempBlock = 0;
				yield return null;
			}
		}
		// Pads the grid to at least nine cells, then to a multiple of three. For example, 4 items
		// get 5 nulls (9 cells), 10 items get 2 (12 cells), and 12 items give 3 - 0 = 3, which is
		// reset to 0.
		int tempAdd = 0;
		if (this.ListCollectionItem.Count <= 9)
		{
			tempAdd = 9 - this.ListCollectionItem.Count;
		}
		else
		{
			tempAdd = 3 - this.ListCollectionItem.Count % 3;
			if (tempAdd >= 3)
			{
				tempAdd = 0;
			}
		}
		for (int i = 0; i < tempAdd; i++)
		{
			this.ListCollectionItem.Add(null);
		}
		if (isReBinding)
		{
			this.GoldSummary = string.Format(GameDefine.STATUS_FORMAT, this._totalGold);
			this.SilverSummary = string.Format(GameDefine.STATUS_FORMAT, this._totalSilver);
			this.BronzeSummary = string.Format(GameDefine.STATUS_FORMAT, this._totalBronze);
			// The status line shows completed series (normal plus full) against the total count.
			// Blinking is enabled only once more than one line exists.
			this.CompleteStatusText.Add(string.Format(GameDefine.TOTAL_COMPLETE_COUNT, this._totalNormalComplete + this._totalFullComplete, this.LstUserCollection.Count));
			this._isBlink = (this.CompleteStatusText.Count > 1);
			this.StartBlinkPatern();
		}
		// The short wait lets the grid lay out before the scroll position is applied.
		yield return new WaitForSeconds(0.2f);
		if (this.LastScrollValue < 1f)
		{
			this.scrollRect.verticalNormalizedPosition = this.LastScrollValue;
		}
		this._isReadyShow = true;
		SceneManager.Instance.HideLoading();
		yield break;
	}

	public override void BeforeHide()
	{
		// Stops the blink loop; BeforeShow restarts it because _isStartBlink is cleared here.
		base.BeforeHide();
		this._isStartBlink = false;
		if (this.intervalUpdateStatus != null)
		{
			base.StopCoroutine(this.intervalUpdateStatus);
		}
	}

	public override void AfterHide()
	{
		base.AfterHide();
		BaseRealScene.Instance.OnEscape -= new BaseRealScene.EscapeDelegate(this.BackClick);
	}

	/// <summary>
	/// The remote list is sorted with the current mode before the grid is built, matching the local
	/// path.
	/// </summary>
	public void OnGetCollectionRewardSuccess(List<UserCollectionReward> collection)
	{
		this.LstUserCollection = this._collectionRewardService.SortListCollection(collection, this.SortCollectionSumary);
		base.StartCoroutine(this.LoadSeriAction(true));
	}

	public void OnGetCollectionRewardFail(int status, string code)
	{
		// On failure the scene still becomes showable, with the empty list set by ResetScene.
		this._isReadyShow = true;
		SceneManager.Instance.HideLoading();
	}

	/// <summary>
	/// Cycles NORMAL to COMPLETE to TYPE and back to NORMAL. The loading overlay shown here is
	/// hidden at the end of LoadSeriAction. Setting LastScrollValue to 1 skips the scroll restore
	/// after sorting.
	/// </summary>
	public void OnClickSort()
	{
		SceneManager.Instance.ShowLoading(true, true);
		this.LastScrollValue = 1f;
		switch (this.SortCollectionSumary)
		{
		case SortCollectionTypeEnum.NORMAL:
			this.SortCollectionSumary = SortCollectionTypeEnum.COMPLETE;
			this.SortUserCollection();
			break;
		case SortCollectionTypeEnum.COMPLETE:
			this.SortCollectionSumary = SortCollectionTypeEnum.TYPE;
			this.SortUserCollection();
			break;
		case SortCollectionTypeEnum.TYPE:
			this.SortCollectionSumary = SortCollectionTypeEnum.NORMAL;
			this.SortUserCollection();
			break;
		}
	}

	public void OnClickHelpBtn()
	{
		string param = string.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, GameDefine.HELP_LIST_SERIES, SettingHelper.WebParam());
		SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, new object[]
		{
			HelpViewModel.WebStaticType.HelpListSeries,
			param
		});
	}

	/// <summary>
	/// Returns to the previous state with the back params, or with no arguments when they are null,
	/// then plays the cancel sound if a sound manager exists.
	/// </summary>
	private void BackClick()
	{
		object[] backParams = this.GetBackParams();
		if (backParams != null)
		{
			SceneManager.Instance.SwitchBackState(this.GetBackParams());
		}
		else
		{
			SceneManager.Instance.SwitchBackState(new object[0]);
		}
		if (SoundManager._Instance != null)
		{
			SoundManager._Instance.PlayCancel();
		}
	}

	/// <summary>
	/// Clears all per-visit state, so values from a previous viewing do not leak into the next.
	/// </summary>
	private void ResetScene()
	{
		this._isReadyShow = false;
		this.LastScrollValue = 1f;
		this.ViewUserId = string.Empty;
		this.LstUserCollection = new List<UserCollectionReward>();
		this.ListCollectionItem.Clear();
		this.SortCollectionSumary = SortCollectionTypeEnum.NORMAL;
		this._isStartBlink = false;
		this._isBlink = false;
		this.StartAnimIndex = 0;
		this.intervalUpdateStatus = null;
		this.CompleteStatus.text = string.Empty;
		this.CompleteStatusText = new List<string>();
		this.GoldSummary = string.Format(GameDefine.STATUS_FORMAT, 0);
		this.SilverSummary = string.Format(GameDefine.STATUS_FORMAT, 0);
		this.BronzeSummary = string.Format(GameDefine.STATUS_FORMAT, 0);
		this.bronzeQuantityImage.sprite = null;
		this.silverQuantityImage.sprite = null;
		this.goldQuantityImage.sprite = null;
	}

	/// <summary>
	/// Stops any running iteration before starting a new one, so only the stored loop runs.
	/// </summary>
	private void StartBlinkPatern()
	{
		this._isStartBlink = true;
		if (this.intervalUpdateStatus != null)
		{
			base.StopCoroutine(this.intervalUpdateStatus);
		}
		this.intervalUpdateStatus = this.OnIntervalStatus();
		base.StartCoroutine(this.intervalUpdateStatus);
	}

	private void SortUserCollection()
	{
		switch (this.SortCollectionSumary)
		{
		case SortCollectionTypeEnum.NORMAL:
			this.LstUserCollection = this._collectionRewardService.SortListCollection(this.LstUserCollection, SortCollectionTypeEnum.NORMAL);
			base.StartCoroutine(this.LoadSeriAction(false));
			break;
		case SortCollectionTypeEnum.COMPLETE:
			this.LstUserCollection = this._collectionRewardService.SortListCollection(this.LstUserCollection, SortCollectionTypeEnum.COMPLETE);
			base.StartCoroutine(this.LoadSeriAction(false));
			break;
		case SortCollectionTypeEnum.TYPE:
			this.LstUserCollection = this._collectionRewardService.SortListCollection(this.LstUserCollection, SortCollectionTypeEnum.TYPE);
			base.StartCoroutine(this.LoadSeriAction(false));
			break;
		}
	}

	/// <summary>
	/// Triggers HIDE on the status animator only when blinking is enabled, but always forwards the
	/// hide to every registered item.
	/// </summary>
	private void OnBlinkHide()
	{
		if (this._isBlink && this.blinkAnimator != null)
		{
			this.blinkAnimator.SetTrigger("HIDE");
		}
		using (List<GameObject>.Enumerator enumerator = this.curListGameObj.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				BindingContext component = enumerator.Current.GetComponent<BindingContext>();
				if (component != null)
				{
					CollectionItemControl collectionItemControl = component.DataInstance as CollectionItemControl;
					if (collectionItemControl != null)
					{
						collectionItemControl.OnBlinkHide();
					}
				}
			}
		}
	}

	private void OnBlinkShow()
	{
		if (this._isBlink && this.blinkAnimator != null)
		{
			this.blinkAnimator.SetTrigger("SHOW");
		}
		using (List<GameObject>.Enumerator enumerator = this.curListGameObj.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				BindingContext component = enumerator.Current.GetComponent<BindingContext>();
				if (component != null)
				{
					CollectionItemControl collectionItemControl = component.DataInstance as CollectionItemControl;
					if (collectionItemControl != null)
					{
						collectionItemControl.OnBlinkShow();
					}
				}
			}
		}
	}

	/// <summary>
	/// Items always receive 0. The status text advances through TRIndex; for example, with three
	/// lines it shows 0, 1, 2 and then wraps to 0. With one line, index 0 is always shown, and with
	/// none the label is left unchanged.
	/// </summary>
	private void OnUpdateBlinkStatus(int index = 0)
	{
		using (List<GameObject>.Enumerator enumerator = this.curListGameObj.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				BindingContext component = enumerator.Current.GetComponent<BindingContext>();
				if (component != null)
				{
					CollectionItemControl collectionItemControl = component.DataInstance as CollectionItemControl;
					if (collectionItemControl != null)
					{
						collectionItemControl.OnUpdateBlinkStatus(0);
					}
				}
			}
		}
		if (this.TRIndex > this.CompleteStatusText.Count - 1)
		{
			this.TRIndex = 0;
		}
		if (this.CompleteStatusText.Count > 1)
		{
			this.OnCheckSetText(this.TRIndex);
			this.TRIndex++;
			this.setActiveGO(this.CompleteStatus.gameObject, true);
		}
		else if (this.CompleteStatusText.Count == 1)
		{
			this.OnCheckSetText(0);
			this.setActiveGO(this.CompleteStatus.gameObject, true);
		}
	}

	private void OnCheckSetText(int index)
	{
		this.CompleteStatus.text = this.CompleteStatusText[index];
	}

	public void setActiveGO(GameObject go, bool isActive)
	{
		if (go != null && go.activeSelf != isActive)
		{
			go.SetActive(isActive);
		}
	}

	/// <summary>
	/// One blink cycle: hide, wait 0.25 s, update and show, then wait 1.25 s. The coroutine then
	/// starts a fresh copy of itself and stores its handle, which StartBlinkPatern and BeforeHide
	/// use to stop it.
	/// </summary>
	private IEnumerator OnIntervalStatus()
	{
		this.OnBlinkHide();
		yield return new WaitForSeconds(0.25f);
		this.OnUpdateBlinkStatus(this.StartAnimIndex);
		this.OnBlinkShow();
		yield return new WaitForSeconds(1.25f);
		this.StartAnimIndex++;
		if (this.StartAnimIndex > 1)
		{
			this.StartAnimIndex = 0;
		}
		this.intervalUpdateStatus = this.OnIntervalStatus();
		base.StartCoroutine(this.intervalUpdateStatus);
		yield break;
	}

	/// <summary>
	/// Null targets are ignored. Otherwise the image is set to opaque white before the sprite is
	/// assigned.
	/// </summary>
	private void OnSpriteLoaded(Image target, Sprite sprite)
	{
		if (target != null)
		{
			Color color = target.color;
			target.color = Color.white;
			target.sprite = sprite;
			LeanTween.value(base.gameObject, new Color(color.r, color.g, color.b, 0f), color, 0.01f);
		}
	}

	/// <summary>
	/// The count rises on every callback, even for a null sprite or a repeated id. For a repeated
	/// id, only the first sprite is kept.
	/// </summary>
	private void SaveCache(string resourceId, Sprite sprite)
	{
		this.totalLoadDone++;
		if (!this._cacheLoadResource.ContainsKey(resourceId))
		{
			this._cacheLoadResource.Add(resourceId, sprite);
		}
	}
}
