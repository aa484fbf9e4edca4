/*
 * Drives a collection-detail screen that shows one collection reward's family slots, progress,
 * completion animations and reward popups, and exposes its state to the UI through
 * NotifyProperty-backed properties. BeforeLoad gathers the slot controls once, and PassParams
 * resets per-visit state and unpacks the arguments. PassParams then fills LstFamilyInit, either
 * synchronously for the player's own data or through a server callback for another user, and calls
 * InitData. InitData sets the progress figures, loads the completion text prefab and starts
 * LoadMonster, which fills each slot and finally raises IsReadyShow. AfterShow reveals the slots
 * and, for the player's own view, runs the reward popup and the dialog sequence in ShowAniamtion;
 * AfterHide unsubscribes, stops effects and starts ClearCacheMonster to reset the slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SceneCollectionScreenDetail : SceneContext
{
	private string _iconReward;

	private string _imageComplete;

	private string _progressCollection;

	private bool _isShowButtonCollectionReward;

	private string _description;

	private bool _isShowDescription;

	private string _viewUserId;

	/// <summary>
	/// Rebuilt in BeforeLoad from root's children in sibling order; slot i is paired with
	/// LstFamilyInit[i] in LoadMonster and ClearCacheMonster.
	/// </summary>
	public List<CollectionScreenItemControl> listItemCollection;

	private string _progressBarImage;

	private string _attributeNullShadowImage;

	private string _noneSetting;

	private string _lightStoneImage;

	private string _darkStoneImage;

	private string _badgeLimitImage;

	private bool _isMyself;

	private bool _isShowProgressBar;

	private string _scrollBarValue;

	public Transform root;

	public Slider ProgressBar;

	public AppData.UserCollectionReward UserCollectionReward;

	private AppData.MasterMonster _masterMonster;

	/// <summary>
	/// Non-null while a monster is held and zoomed; while set, BackClick does not navigate, and
	/// OnHoleMonster and OnClickChangeCurrentMonster ignore input.
	/// </summary>
	public CollectionScreenItemControl currentZoom;

	/// <summary>
	/// Families in display order, one per filled slot; slots past its count are given null data.
	/// </summary>
	private List<AppData.UserCollectionFamily> LstFamilyInit;

	private List<string> LstFamilySort;

	public List<string> LstNewMonster;

	public List<string> LstLimitFamily;

	public List<string> LstLimitMonsterAnim;

	/// <summary>
	/// Wait flag that coroutines poll every 0.25 s while a dialog is open; the dialog callbacks set
	/// it false to let the sequence continue.
	/// </summary>
	private bool isWaite;

	/// <summary>
	/// Read through IsReadyShow; it becomes true only after LoadMonster finishes, after a failed
	/// remote fetch, or at once when there is nothing to load.
	/// </summary>
	private bool _isReadyShow;

	private bool _isShowAnimation;

	/// <summary>
	/// Set true on every PassParams call that has arguments and cleared after the random dialog is
	/// shown, so that dialog appears at most once per visit.
	/// </summary>
	private bool IsShowAnimationRandom;

	/// <summary>
	/// Scroll position handed back to the previous screen on BackClick; it defaults to 1 unless a
	/// fifth argument supplies it.
	/// </summary>
	private float LastScrollValue;

	private SortCollectionTypeEnum sortCollectionType;

	public GameObject iconReward;

	public GameObject AniamtionParent;

	/// <summary>
	/// Instance of the completion text animation; it is destroyed before a replacement is created
	/// and again in AfterHide.
	/// </summary>
	private GameObject current;

	public bool isClickChangeIndex;

	private float _alPhaDescription;

	private float _alPhaBadge;

	public GameObject EffectButtonReward;

	public RectTransform ProgressBarPos;

	public RectTransform PanelRewardIcon;

	public GameObject NormalBG;

	public GameObject LimitBG;

	public AttachPrefab EffectUnlock;

	private Color _colorLimit;

	private string _limitText;

	private float _effectRewardButton;

	/// <summary>
	/// Each bindable property below stores its value and then calls NotifyProperty under its own
	/// name, so the UI refreshes on every assignment, including one that repeats the current value.
	/// </summary>
	public string IconReward
	{
		get
		{
			return _iconReward;
		}
		set
		{
			_iconReward = value;
			NotifyProperty("IconReward", _iconReward);
		}
	}

	public string ImageComplete
	{
		get
		{
			return _imageComplete;
		}
		set
		{
			_imageComplete = value;
			NotifyProperty("ImageComplete", _imageComplete);
		}
	}

	public string ProgressCollection
	{
		get
		{
			return _progressCollection;
		}
		set
		{
			_progressCollection = value;
			NotifyProperty("ProgressCollection", _progressCollection);
		}
	}

	public bool IsShowButtonCollectionReward
	{
		get
		{
			return _isShowButtonCollectionReward;
		}
		set
		{
			_isShowButtonCollectionReward = value;
			NotifyProperty("IsShowButtonCollectionReward", _isShowButtonCollectionReward);
		}
	}

	public string Description
	{
		get
		{
			return _description;
		}
		set
		{
			_description = value;
			NotifyProperty("Description", _description);
		}
	}

	public bool IsShowDescription
	{
		get
		{
			return _isShowDescription;
		}
		set
		{
			_isShowDescription = value;
			NotifyProperty("IsShowDescription", _isShowDescription);
		}
	}

	public string ViewUserId
	{
		get
		{
			return _viewUserId;
		}
		set
		{
			_viewUserId = value;
			NotifyProperty("ViewUserId", _viewUserId);
		}
	}

	public string ProgressBarImage
	{
		get
		{
			return _progressBarImage;
		}
		set
		{
			_progressBarImage = value;
			NotifyProperty("ProgressBarImage", _progressBarImage);
		}
	}

	public string AttributeNullShadowImage
	{
		get
		{
			return _attributeNullShadowImage;
		}
		set
		{
			_attributeNullShadowImage = value;
			NotifyProperty("AttributeNullShadowImage", _attributeNullShadowImage);
		}
	}

	public string NoneSetting
	{
		get
		{
			return _noneSetting;
		}
		set
		{
			_noneSetting = value;
			NotifyProperty("NoneSetting", _noneSetting);
		}
	}

	public string LightStoneImage
	{
		get
		{
			return _lightStoneImage;
		}
		set
		{
			_lightStoneImage = value;
			NotifyProperty("LightStoneImage", _lightStoneImage);
		}
	}

	public string DarkStoneImage
	{
		get
		{
			return _darkStoneImage;
		}
		set
		{
			_darkStoneImage = value;
			NotifyProperty("DarkStoneImage", _darkStoneImage);
		}
	}

	public string BadgeLimitImage
	{
		get
		{
			return _badgeLimitImage;
		}
		set
		{
			_badgeLimitImage = value;
			NotifyProperty("BadgeLimitImage", _badgeLimitImage);
		}
	}

	public bool IsMyself
	{
		get
		{
			return _isMyself;
		}
		set
		{
			_isMyself = value;
			NotifyProperty("IsMyself", _isMyself);
		}
	}

	public bool IsShowProgressBar
	{
		get
		{
			return _isShowProgressBar;
		}
		set
		{
			_isShowProgressBar = value;
			NotifyProperty("IsShowProgressBar", _isShowProgressBar);
		}
	}

	public string ScrollBarValue
	{
		get
		{
			return _scrollBarValue;
		}
		set
		{
			_scrollBarValue = value;
			NotifyProperty("ScrollBarValue", _scrollBarValue);
		}
	}

	public AppData.MasterMonster MasterMonster
	{
		get
		{
			return _masterMonster;
		}
		set
		{
			_masterMonster = value;
			NotifyProperty("MasterMonster", _masterMonster);
		}
	}

	protected override FooterButtonType ActiveFooterButton => FooterButtonType.HOME;

	public override bool IsReadyShow => _isReadyShow;

	public bool IsShowAnimation
	{
		get
		{
			return _isShowAnimation;
		}
		set
		{
			_isShowAnimation = value;
			NotifyProperty("IsShowAnimation", _isShowAnimation);
		}
	}

	public float AlPhaDescription
	{
		get
		{
			return _alPhaDescription;
		}
		set
		{
			_alPhaDescription = value;
			NotifyProperty("AlPhaDescription", value);
		}
	}

	public float AlPhaBadge
	{
		get
		{
			return _alPhaBadge;
		}
		set
		{
			_alPhaBadge = value;
			NotifyProperty("AlPhaBadge", value);
		}
	}

	public Color ColorLimit
	{
		get
		{
			return _colorLimit;
		}
		set
		{
			_colorLimit = value;
			NotifyProperty("ColorLimit", _colorLimit);
		}
	}

	public string LimitText
	{
		get
		{
			return _limitText;
		}
		set
		{
			_limitText = value;
			NotifyProperty("LimitText", _limitText);
		}
	}

	public float EffectRewardButton
	{
		get
		{
			return _effectRewardButton;
		}
		set
		{
			_effectRewardButton = value;
			NotifyProperty("EffectRewardButton", _effectRewardButton);
		}
	}

	/// <summary>
	/// Each child of root is expected to carry a CollectionScreenItemControl; GetComponent gives
	/// null for a child without one, and that null stays in the list. The image ids are then copied
	/// from the shared collection config.
	/// </summary>
	public override void BeforeLoad()
	{
		base.BeforeLoad();
		listItemCollection = new List<CollectionScreenItemControl>();
		for (int i = 0; i < root.childCount; i++)
		{
			listItemCollection.Add(root.GetChild(i).GetComponent<CollectionScreenItemControl>());
		}
		AppData.MasterCollectionConfig collectionConfig = SF.Get<CollectionRewardService>().CollectionConfig;
		ProgressBarImage = collectionConfig.StatusProgressBg;
		AttributeNullShadowImage = collectionConfig.AttributeNoneImageId;
		NoneSetting = collectionConfig.NoneStoneImageId;
		LightStoneImage = collectionConfig.StoneImageId1;
		DarkStoneImage = collectionConfig.StoneImageId2;
		BadgeLimitImage = collectionConfig.LimitMonsterDetail;
	}

	/// <summary>
	/// Argument layout: [0] UserCollectionReward, [1] boxed bool for IsMyself, and optional [2]
	/// sort type, [3] viewed user id and [4] boxed float scroll value. Unboxing casts throw if the
	/// types differ; an int in slot 4, for example, fails the float cast.
	/// </summary>
	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		LstFamilyInit = new List<AppData.UserCollectionFamily>();
		LstFamilySort = new List<string>();
		LstNewMonster = new List<string>();
		LstLimitFamily = new List<string>();
		LstLimitMonsterAnim = new List<string>();
		ImageComplete = string.Empty;
		IsShowProgressBar = false;
		AlPhaDescription = 0f;
		LastScrollValue = 1f;
		IconReward = string.Empty;
		isClickChangeIndex = false;
		// Slots are made fully transparent here and are only made opaque in AfterShow, so partly
		// loaded slots stay hidden during loading.
		if (listItemCollection != null && listItemCollection.Count > 0)
		{
			for (int i = 0; i < listItemCollection.Count; i++)
			{
				listItemCollection[i].SkeletonBinder.UpdateAlphaMD(0f);
				listItemCollection[i].SkeletonBinder.isAlpha = false;
			}
		}
		_isReadyShow = false;
		// Paired with the unsubscribe in AfterHide; every show adds BackClick once, so the two
		// calls must stay balanced.
		BaseRealScene.Instance.OnEscape += BackClick;
		OnBtnBackClick = BackClick;
		if (args != null && args.Length > 0)
		{
			IsMyself = false;
			IsShowDescription = false;
			currentZoom = null;
			IsShowAnimationRandom = true;
			UserCollectionReward = (AppData.UserCollectionReward)args[0];
			IsMyself = (bool)args[1];
			if (args.Length > 2)
			{
				sortCollectionType = (SortCollectionTypeEnum)args[2];
			}
			if (args.Length > 3)
			{
				ViewUserId = args[3].ToString();
			}
			if (args.Length > 4)
			{
				LastScrollValue = (float)args[4];
			}
			IconReward = UserCollectionReward.MasterCollectionReward.RewardIcon;
		}
		LstFamilySort = UserCollectionReward.MasterCollectionReward.ListFamily;
		// Own data loads locally and InitData runs at once. Another user's data is requested and
		// InitData runs from the success callback. With neither, the screen is marked ready with
		// empty slots.
		if (IsMyself)
		{
			SceneManager.Instance.ShowLoading(true, true);
			LstFamilyInit = SF.Get<CollectionRewardService>().GetListUserFamily(UserCollectionReward.Id);
			InitData();
		}
		else if (!string.IsNullOrEmpty(ViewUserId))
		{
			SceneManager.Instance.ShowLoading(true, true);
			SF.Get<CollectionRewardService>().GetCustomerCollectionFamily(ViewUserId, LstFamilySort, OnGetCustomerFamilySuccess, OnGetCustomerFamilyFail);
		}
		else
		{
			_isReadyShow = true;
		}
		if (UserCollectionReward != null && UserCollectionReward.MasterCollectionReward != null)
		{
			DescriptionRewardCollection.Description1 = UserCollectionReward.MasterCollectionReward.TextPopupReward;
			DescriptionRewardCollection.Description2 = UserCollectionReward.MasterCollectionReward.TextBottomPopupReward;
		}
		CheckProgressBar(UserCollectionReward);
		iconReward.SetActive(IsMyself);
	}

	/// <summary>
	/// Reorders the server result to follow LstFamilySort and takes the first match for each id.
	/// Ids with no match are skipped, so later families move up: sort [A,B,C] with result [C,A]
	/// gives [A,C], which puts C in slot 1 and leaves slot 2 empty.
	/// </summary>
	private void OnGetCustomerFamilySuccess(List<AppData.UserCollectionFamily> lstResult)
	{
		for (int i = 0; i < LstFamilySort.Count; i++)
		{
			foreach (AppData.UserCollectionFamily item in lstResult)
			{
				if (item.Id.Equals(LstFamilySort[i]))
				{
					LstFamilyInit.Add(item);
					break;
				}
			}
		}
		InitData();
	}

	/// <summary>
	/// Marks the screen ready so it can still be shown; InitData and LoadMonster never run, and the
	/// slots keep their previous contents.
	/// </summary>
	private void OnGetCustomerFamilyFail(int status, string code)
	{
		_isReadyShow = true;
		SceneManager.Instance.HideLoading();
	}

	/// <summary>
	/// Progress text uses GameDefine.PROGRESS_FORMAT with the progress count and the number of
	/// families; for example 3 and 8 for an eight-family series. The header title comes from the
	/// master reward.
	/// </summary>
	private void InitData()
	{
		LstNewMonster = SF.Get<CollectionRewardService>().SortAnimLimit(UserCollectionReward.ListNewMonster);
		LstLimitFamily = UserCollectionReward.ListLimitFamily;
		LstLimitMonsterAnim = SF.Get<CollectionRewardService>().SortAnimLimit(UserCollectionReward.ListMonsterLimitAnim);
		ProgressBar.value = UserCollectionReward.PercentProgress;
		ProgressCollection = string.Format(GameDefine.PROGRESS_FORMAT, UserCollectionReward.Progress, UserCollectionReward.MasterCollectionReward.ListFamily.Count);
		IsShowButtonCollectionReward = UserCollectionReward.IsHaveNormalCompleteReward();
		title = UserCollectionReward.MasterCollectionReward.Title;
		ChangeHeaderName(title);
		// The collection music starts here unless AnimCollectedResult equals the completed state.
		// In that case the music is left to the end of ShowAniamtion, after the completion dialog.
		if (UserCollectionReward.SeriesCollectedResult == CollectedTypeEnum.NORMAL_COMPLETE)
		{
			if (UserCollectionReward.AnimCollectedResult != AnimCollectedResultEnum.NORMAL_COMPLETE)
			{
				PlayBGSoundCollectionComple(UserCollectionReward.Id);
			}
			AppData.MasterCollectionConfig collectionConfig = SF.Get<CollectionRewardService>().CollectionConfig;
			// The prefab arrives asynchronously. The loaded source is deactivated before cloning,
			// so the clone starts hidden until AfterShow activates it. Any earlier clone is
			// destroyed so only one remains.
			AssetBundleManager.Instance.LoadPrefab(collectionConfig.TextNormalCompleteAnimId, delegate(GameObject go)
			{
				if (go != null)
				{
					if (current != null)
					{
						UnityEngine.Object.Destroy(current);
					}
					go.SetActive(value: false);
					current = UnityEngine.Object.Instantiate(go);
					current.transform.SetParent(AniamtionParent.transform, worldPositionStays: false);
					current.transform.localPosition = new Vector3(0f, -35f, 0f);
					current.transform.localScale = new Vector3(370f, 370f, 370f);
				}
			});
		}
		else if (UserCollectionReward.SeriesCollectedResult == CollectedTypeEnum.FULL_COMPLETE)
		{
			if (UserCollectionReward.AnimCollectedResult != AnimCollectedResultEnum.ALL)
			{
				PlayBGSoundCollectionComple(UserCollectionReward.Id);
			}
			AppData.MasterCollectionConfig collectionConfig = SF.Get<CollectionRewardService>().CollectionConfig;
			AssetBundleManager.Instance.LoadPrefab(collectionConfig.TextFullCompleteAnimId, delegate(GameObject go)
			{
				if (go != null)
				{
					if (current != null)
					{
						UnityEngine.Object.Destroy(current);
					}
					go.SetActive(value: false);
					current = UnityEngine.Object.Instantiate(go);
					current.transform.SetParent(AniamtionParent.transform, worldPositionStays: false);
					current.transform.localPosition = new Vector3(0f, -35f, 0f);
					current.transform.localScale = new Vector3(370f, 370f, 370f);
				}
			});
		}
		else
		{
			// The progress bar is shown only while the series is neither normally nor fully
			// complete.
			IsShowProgressBar = true;
		}
		StartCoroutine("LoadMonster");
	}

	/// <summary>
	/// Each slot is filled, then the coroutine waits one frame plus 0.05 s, so ten slots take at
	/// least about half a second. After all slots are filled, the player's own badge data is
	/// cleared through RemoveBadgeMonster, and only then is the screen marked ready.
	/// </summary>
	private IEnumerator LoadMonster()
	{
		for (int i = 0; i < listItemCollection.Count; i++)
		{
			if (LstFamilyInit != null && LstFamilyInit.Count > i)
			{
				listItemCollection[i].UpdateData(LstFamilyInit[i], UserCollectionReward, i);
				yield return null;
			}
			else
			{
				listItemCollection[i].UpdateData(null, UserCollectionReward, i);
				yield return null;
			}
			yield return new WaitForSeconds(0.05f);
		}
		yield return null;
		if (IsMyself)
		{
			UserCollectionReward = SF.Get<CollectionRewardService>().RemoveBadgeMonster(UserCollectionReward);
		}
		_isReadyShow = true;
	}

	/// <summary>
	/// Navigation back is refused during animations, outside SHOW status or while a monster is
	/// zoomed, but the cancel sound plays in every case.
	/// </summary>
	private void BackClick()
	{
		if (!IsShowAnimation && base.Status == BaseContext.ContextStatus.SHOW && currentZoom == null)
		{
			SceneManager.Instance.SwitchBackState(IsMyself ? ViewMode.Myselft : ViewMode.Customer, sortCollectionType, ViewUserId, LastScrollValue);
		}
		if (SoundManager._Instance != null)
		{
			SoundManager._Instance.PlayCancel();
		}
	}

	/// <summary>
	/// The player's own view starts the reward popup or animation chain; another user's view only
	/// clears IsShowAnimation. Slots then become opaque and the hidden completion text is
	/// activated.
	/// </summary>
	public override void AfterShow()
	{
		base.AfterShow();
		SceneManager.Instance.HideLoading();
		if (IsMyself)
		{
			ForceShowReward();
		}
		else
		{
			IsShowAnimation = false;
		}
		if (listItemCollection != null && listItemCollection.Count > 0)
		{
			for (int i = 0; i < listItemCollection.Count; i++)
			{
				listItemCollection[i].SkeletonBinder.UpdateAlphaMD(1f);
				listItemCollection[i].SkeletonBinder.isAlpha = true;
			}
		}
		if (current != null)
		{
			current.SetActive(value: true);
		}
		// Set white on show and clear in AfterHide, so the limit colour is visible only while the
		// screen is shown.
		ColorLimit = Color.white;
	}

	/// <summary>
	/// Runs dialogs one after another while the header is blocked: new monsters, then limit
	/// monsters, then the normal-complete animation, then the reward dialog, then either the
	/// full-complete animation or the one-time random dialog. Each waiting step polls isWaite until
	/// its callback clears it.
	/// </summary>
	private IEnumerator ShowAniamtion()
	{
		SceneManager.Instance.HeaderViewModel.BlockScreen = true;
		IsShowAnimation = true;
		yield return StartCoroutine(ShowAnimationNewAndLimit(LstNewMonster, isLimit: false));
		yield return StartCoroutine(ShowAnimationNewAndLimit(LstLimitMonsterAnim, isLimit: true));
		if (UserCollectionReward.AnimCollectedResult == AnimCollectedResultEnum.ALL || UserCollectionReward.AnimCollectedResult == AnimCollectedResultEnum.NORMAL_COMPLETE)
		{
			isWaite = true;
			SceneManager.Instance.NotifyCustomEvent(CustomEventType.HIDE_MAINTAINCE);
			AppData.MasterCollectionConfig collectionConfig = SF.Get<CollectionRewardService>().CollectionConfig;
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ANIMATION_COLLECTION_COMPLETE, DialogContext.CreateCallBacks(OnClickOKNormalAnimationComplete), 5f, collectionConfig.NormalCompleteAnimId, true);
			while (isWaite)
			{
				yield return new WaitForSeconds(0.25f);
			}
		}
		yield return new WaitForSeconds(0.25f);
		// IsCompleteAndReward is checked against the possibly replaced UserCollectionReward, since
		// OnClickOKNormalAnimationComplete may have swapped it.
		if (UserCollectionReward.IsCompleteAndReward())
		{
			isWaite = true;
			SceneManager.Instance.NotifyCustomEvent(CustomEventType.HIDE_MAINTAINCE);
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_COLLECTION_REWARD_ANIMATION, DialogContext.CreateCallBacks(OnClickAnimationReward), UserCollectionReward.MasterCollectionReward.Title, UserCollectionReward.MasterCollectionReward.PopupRewardImageId);
			while (isWaite)
			{
				yield return new WaitForSeconds(0.25f);
			}
		}
		// The full-complete dialog is not waited for. The header is unblocked at once, and
		// OnClickOKFullAnimationComplete updates the reward state when the dialog closes.
		if (UserCollectionReward.AnimCollectedResult == AnimCollectedResultEnum.ALL || UserCollectionReward.AnimCollectedResult == AnimCollectedResultEnum.FULL_COMPLETE)
		{
			SceneManager.Instance.NotifyCustomEvent(CustomEventType.HIDE_MAINTAINCE);
			AppData.MasterCollectionConfig collectionConfig = SF.Get<CollectionRewardService>().CollectionConfig;
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ANIMATION_COLLECTION_COMPLETE, DialogContext.CreateCallBacks(OnClickOKFullAnimationComplete), 5f, collectionConfig.FullCompleteAnimId, false);
			IsShowAnimation = false;
			SceneManager.Instance.HeaderViewModel.BlockScreen = false;
			yield break;
		}
		// On the random-dialog path, OKRandom later releases the header block, and the music is
		// not changed here.
		AppData.MasterMonster masterMonster = SF.Get<CollectionRewardService>().IsPlayAnimFullComplete(UserCollectionReward);
		if (masterMonster != null && IsShowAnimationRandom)
		{
			yield return new WaitForSeconds(0.2f);
			SceneManager.Instance.NotifyCustomEvent(CustomEventType.HIDE_MAINTAINCE);
			IsShowAnimationRandom = false;
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_RANDOM_COLLECTION_REWARD, DialogContext.CreateCallBacks(OKRandom), new AppData.UserMonster
			{
				MonsterId = masterMonster.Id
			}, RentalStatusTypeEnum.NONE);
			yield break;
		}
		IsShowAnimation = false;
		SceneManager.Instance.HeaderViewModel.BlockScreen = false;
		SceneManager.Instance.MyPageRealScene.FlyController.CheckShowChatGuild(SF.Get<GuildService>().IsInGuild(), showEffect: true);
		if (UserCollectionReward.SeriesCollectedResult == CollectedTypeEnum.NORMAL_COMPLETE || UserCollectionReward.SeriesCollectedResult == CollectedTypeEnum.FULL_COMPLETE)
		{
			PlayBGSoundCollectionComple(UserCollectionReward.Id);
		}
		else
		{
			SoundManager._Instance.PlayBgmHome();
		}
	}

	public void OKRandom(params object[] args)
	{
		IsShowAnimation = false;
		SceneManager.Instance.HeaderViewModel.BlockScreen = false;
		SceneManager.Instance.MyPageRealScene.FlyController.CheckShowChatGuild(SF.Get<GuildService>().IsInGuild(), showEffect: true);
	}

	/// <summary>
	/// Replaces the local reward with the service's result after receiving the normal reward;
	/// ShowAniamtion's later checks then read the updated state.
	/// </summary>
	public void OnClickAnimationReward(params object[] args)
	{
		UserCollectionReward = SF.Get<CollectionRewardService>().ReceiveNormalComplete(UserCollectionReward.Id).CollectionResult;
		isWaite = false;
	}

	public void OnClickOKFullAnimationComplete(params object[] args)
	{
		SceneManager.Instance.MyPageRealScene.FlyController.CheckShowChatGuild(SF.Get<GuildService>().IsInGuild(), showEffect: true);
		UserCollectionReward = SF.Get<CollectionRewardService>().EndAnimComplete(CollectedTypeEnum.FULL_COMPLETE, UserCollectionReward);
		isWaite = false;
	}

	/// <summary>
	/// When a complete-and-reward state is still pending, EndAnimComplete is skipped so the reward
	/// dialog step can still run.
	/// </summary>
	public void OnClickOKNormalAnimationComplete(params object[] args)
	{
		if (!UserCollectionReward.IsCompleteAndReward())
		{
			UserCollectionReward = SF.Get<CollectionRewardService>().EndAnimComplete(CollectedTypeEnum.NORMAL_COMPLETE, UserCollectionReward);
		}
		isWaite = false;
	}

	/// <summary>
	/// Resolves monster ids to large image ids and skips ids with no master entry; if none resolve,
	/// no dialog opens and the coroutine ends at once. For limit dialogs, an OverLimitCondition
	/// from 1 to 98 becomes text such as "+5", and any other value leaves the text empty.
	/// </summary>
	private IEnumerator ShowAnimationNewAndLimit(List<string> ListNewMonster, bool isLimit)
	{
		// Cleared first so a flag left over from an earlier step cannot stall this step when it
		// shows no dialog.
		isWaite = false;
		if (ListNewMonster != null && ListNewMonster.Count > 0)
		{
			List<string> lstLargeImage = new List<string>();
			for (int i = 0; i < ListNewMonster.Count; i++)
			{
				AppData.MasterMonster masterMonster = SF.Get<MonsterService>().FindMasterMonsterById(ListNewMonster[i]);
				if (masterMonster != null)
				{
					lstLargeImage.Add(masterMonster.LargeImageId);
				}
			}
			if (lstLargeImage.Count > 0)
			{
				SceneManager.Instance.NotifyCustomEvent(CustomEventType.HIDE_MAINTAINCE);
				isWaite = true;
				string textLimit = string.Empty;
				if (isLimit && UserCollectionReward != null && UserCollectionReward.MasterCollectionReward != null && UserCollectionReward.MasterCollectionReward.OverLimitCondition > 0 && UserCollectionReward.MasterCollectionReward.OverLimitCondition < 99)
				{
					textLimit = "+" + UserCollectionReward.MasterCollectionReward.OverLimitCondition.ToString();
				}
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ANIMATION_COLLECTION, DialogContext.CreateCallBacks(OnShowAnimationCallBack), lstLargeImage, isLimit, textLimit);
				while (isWaite)
				{
					yield return new WaitForSeconds(0.25f);
				}
			}
		}
	}

	public void OnShowAnimationCallBack(params object[] args)
	{
		isWaite = false;
	}

	/// <summary>
	/// Cleans up in a fixed order: slot clearing starts, any zoom is undone, the escape handler is
	/// removed, the text animation is destroyed and the badge pulse is stopped. Home music plays
	/// unless the next state is the gacha scene.
	/// </summary>
	public override void AfterHide()
	{
		base.AfterHide();
		StartCoroutine("ClearCacheMonster");
		if (currentZoom != null)
		{
			currentZoom.DefaultMonster();
			currentZoom = null;
		}
		BaseRealScene.Instance.OnEscape -= BackClick;
		if (current != null)
		{
			UnityEngine.Object.Destroy(current);
		}
		StopCoroutine("AlphaExpire");
		if (SceneManager.Instance.NextState != ContextEnum.SCENE_GACHA)
		{
			SoundManager._Instance.PlayBgmHome();
		}
		ColorLimit = Color.clear;
	}

	/// <summary>
	/// Reads each slot's MasterMonster before resetting it, so the skeleton and texture caches can
	/// be freed. The work spreads over several frames per slot. The collected monsters are saved as
	/// defaults only for the player's own fully complete series.
	/// </summary>
	private IEnumerator ClearCacheMonster()
	{
		List<AppData.MasterMonster> lstMasterMonster = new List<AppData.MasterMonster>();
		for (int i = 0; i < listItemCollection.Count; i++)
		{
			if (listItemCollection[i].MasterMonster != null)
			{
				lstMasterMonster.Add(listItemCollection[i].MasterMonster);
				AssetBundleManager.Instance.clearSkeletonGacha(listItemCollection[i].AnimtionID);
				yield return null;
				TextureTipManager.Instance.ClearCacheById(listItemCollection[i].MonsterImage);
				yield return null;
			}
			listItemCollection[i].UpdateData(null, UserCollectionReward, i);
			yield return null;
			listItemCollection[i].UpdateMonster(null);
			yield return null;
		}
		yield return null;
		if (IsMyself && UserCollectionReward.SeriesCollectedResult == CollectedTypeEnum.FULL_COMPLETE && lstMasterMonster != null && lstMasterMonster.Count > 0)
		{
			SF.Get<CollectionRewardService>().SaveDefaultMonster(lstMasterMonster, UserCollectionReward.Id);
		}
	}

	public void OnClickShowReward()
	{
		if (!IsShowAnimation)
		{
			// Passes true only for the player's own view once the reward has been received; the
			// dialog gets no callbacks.
			bool myself = IsMyself && !UserCollectionReward.IsNotReceivedReward();
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_COLLECTION_REWARD, null, UserCollectionReward.MasterCollectionReward.Title, UserCollectionReward.MasterCollectionReward.PopupRewardImageId, myself);
		}
	}

	public void OnClickChangeCurrentMonster(CollectionScreenItemControl CollectionScreenItemControl)
	{
		if (currentZoom == null)
		{
			CollectionScreenItemControl.OnClickChangeIndex();
		}
	}

	/// <summary>
	/// Shadowed slots cannot be held. The description fades in from 0 to 1 over 0.5 s while the
	/// slot zooms out.
	/// </summary>
	public void OnHoleMonster(CollectionScreenItemControl CollectionScreenItemControl)
	{
		if (currentZoom == null && !CollectionScreenItemControl.IsShowShadow)
		{
			currentZoom = CollectionScreenItemControl;
			MasterMonster = currentZoom.MasterMonster;
			Description = CollectionScreenItemControl.MasterMonster.Description;
			IsShowDescription = true;
			LeanTween.value(base.gameObject, 0f, 1f, 0.5f).setOnUpdate(UpdateValue);
			CollectionScreenItemControl.ZoomOutMonster();
		}
	}

	public void ZoomInMonster()
	{
		StartCoroutine("OnZoomInMonsterAction");
	}

	/// <summary>
	/// currentZoom is cleared immediately so input resumes, but the description is hidden only
	/// after the 0.5 s fade-out ends.
	/// </summary>
	private IEnumerator OnZoomInMonsterAction()
	{
		if (currentZoom != null)
		{
			currentZoom.ZoonInMonster();
			currentZoom = null;
			LeanTween.value(base.gameObject, 1f, 0f, 0.5f).setOnUpdate(UpdateValue);
			yield return new WaitForSeconds(0.5f);
			IsShowDescription = false;
		}
	}

	private void UpdateValue(float val)
	{
		AlPhaDescription = val;
	}

	private void UpdateAlPhaBadge(float val)
	{
		AlPhaBadge = val;
	}

	/// <summary>
	/// Badge pulse: fade in over 0.6 s, wait 1.3 s, fade out over 0.6 s, wait 0.5 s, then restart.
	/// The restart is started by name so that StopCoroutine("AlphaExpire") in AfterHide can stop
	/// the loop.
	/// </summary>
	private IEnumerator AlphaExpire()
	{
		LeanTween.value(base.gameObject, 0f, 1f, 0.6f).setOnUpdate(UpdateAlPhaBadge);
		yield return new WaitForSeconds(1.3f);
		LeanTween.value(base.gameObject, 1f, 0f, 0.6f).setOnUpdate(UpdateAlPhaBadge);
		yield return new WaitForSeconds(0.5f);
		StartCoroutine("AlphaExpire");
	}

	/// <summary>
	/// NORMAL and LIMIT series each get their own background and offsets. For any other series
	/// type, both backgrounds are hidden and the positions stay unchanged. A limit count from 1 to
	/// 98 displays as "+N"; any other value displays the sized "Limit" label.
	/// </summary>
	public void CheckProgressBar(AppData.UserCollectionReward _userCollectionReward)
	{
		if (_userCollectionReward != null && _userCollectionReward.MasterCollectionReward != null)
		{
			NormalBG.SetActive(_userCollectionReward.MasterCollectionReward.SeriesType == CollectionSeriesTypeEnum.NORMAL);
			LimitBG.SetActive(_userCollectionReward.MasterCollectionReward.SeriesType == CollectionSeriesTypeEnum.LIMIT);
			if (_userCollectionReward.MasterCollectionReward.SeriesType == CollectionSeriesTypeEnum.NORMAL)
			{
				ProgressBarPos.anchoredPosition = new Vector2(-3f, 0f);
				PanelRewardIcon.anchoredPosition = new Vector2(215f, 0f);
			}
			else if (_userCollectionReward.MasterCollectionReward.SeriesType == CollectionSeriesTypeEnum.LIMIT)
			{
				ProgressBarPos.anchoredPosition = new Vector2(23f, 0f);
				PanelRewardIcon.anchoredPosition = new Vector2(242f, 0f);
				if (_userCollectionReward.MasterCollectionReward.OverLimitCondition > 0 && _userCollectionReward.MasterCollectionReward.OverLimitCondition < 99)
				{
					LimitText = "+" + _userCollectionReward.MasterCollectionReward.OverLimitCondition.ToString();
				}
				else
				{
					LimitText = "<size=17>Limit</size>";
				}
			}
		}
	}

	/// <summary>
	/// A reward that has not been received and whose popup has not been shown before gets the popup
	/// first, and the animations follow from OnClickOKReward; otherwise the animations start
	/// directly.
	/// </summary>
	public void ForceShowReward()
	{
		if (CheckIsShowReward(UserCollectionReward))
		{
			StartCoroutine("ShowPopUp");
		}
		else
		{
			ShowAnimation();
		}
	}

	/// <summary>
	/// Pulses the reward button for about 0.7 s and records that the popup was shown, so it will
	/// not repeat. It then stops the pulse and fades the effect out over 0.3 s before opening the
	/// dialog. LeanTween.cancel stops every tween on this object, including description fades.
	/// </summary>
	private IEnumerator ShowPopUp()
	{
		IsShowAnimation = true;
		yield return new WaitForSeconds(0.25f);
		StartCoroutine("ActionEffectRewardButton");
		EffectButtonReward.SetActive(value: true);
		yield return new WaitForSeconds(0.7f);
		bool myself = IsMyself && !UserCollectionReward.IsNotReceivedReward();
		SaveIsShowReward(UserCollectionReward.Id);
		StopCoroutine("ActionEffectRewardButton");
		LeanTween.cancel(base.gameObject);
		LeanTween.value(base.gameObject, 1f, 0f, 0.3f).setOnUpdate(UpdateAlPhaBadgeRewardButton);
		yield return new WaitForSeconds(0.3f);
		SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_COLLECTION_REWARD, DialogContext.CreateCallBacks(OnClickOKReward), UserCollectionReward.MasterCollectionReward.Title, UserCollectionReward.MasterCollectionReward.PopupRewardImageId, myself);
		EffectButtonReward.SetActive(value: false);
	}

	public void OnClickOKReward(params object[] args)
	{
		ShowAnimation();
	}

	public void ShowAnimation()
	{
		StartCoroutine("ShowAniamtion");
		StartCoroutine("AlphaExpire");
	}

	/// <summary>
	/// True only for a reward that exists, has not had its popup shown and has not been received.
	/// </summary>
	public bool CheckIsShowReward(AppData.UserCollectionReward _userCollectionReward)
	{
		return _userCollectionReward != null && !_userCollectionReward.IsShowRewardAlready && _userCollectionReward.IsNotReceivedReward();
	}

	/// <summary>
	/// Looks up the stored reward by id rather than using the local copy, and writes through the
	/// service only when the flag actually changes.
	/// </summary>
	public void SaveIsShowReward(string id)
	{
		AppData.UserCollectionReward userCollectionReward = SF.Get<CollectionRewardService>().FindById(id);
		if (userCollectionReward != null && !userCollectionReward.IsShowRewardAlready)
		{
			userCollectionReward.IsShowRewardAlready = true;
			SF.Get<CollectionRewardService>().Update(userCollectionReward);
		}
	}

	/// <summary>
	/// An empty sound id or "0" means the series has no sound of its own, and home music plays
	/// instead; home music also plays when the lookup finds no reward or master data.
	/// </summary>
	public void PlayBGSoundCollectionComple(string id)
	{
		AppData.UserCollectionReward userCollectionReward = SF.Get<CollectionRewardService>().FindById(id);
		if (userCollectionReward != null && userCollectionReward.MasterCollectionReward != null)
		{
			string collectionBgSound = userCollectionReward.MasterCollectionReward.CollectionBgSound;
			if (!string.IsNullOrEmpty(collectionBgSound) && collectionBgSound != "0")
			{
				SoundManager._Instance.PlayBgmCollectionRewardDetail(userCollectionReward.MasterCollectionReward.CollectionBgSound);
			}
			else
			{
				SoundManager._Instance.PlayBgmHome();
			}
		}
		else
		{
			SoundManager._Instance.PlayBgmHome();
		}
	}

	private void UpdateAlPhaBadgeRewardButton(float val)
	{
		EffectRewardButton = val;
	}

	/// <summary>
	/// Reward-button pulse: fade in over DELAY_SHOW_ANIM, wait 0.325 s, fade out, wait 0.125 s,
	/// then restart. Starting it by name lets ShowPopUp stop the loop with StopCoroutine.
	/// </summary>
	private IEnumerator ActionEffectRewardButton()
	{
		LeanTween.value(base.gameObject, 0f, 1f, DELAY_SHOW_ANIM).setOnUpdate(UpdateAlPhaBadgeRewardButton);
		yield return new WaitForSeconds(0.325f);
		LeanTween.value(base.gameObject, 1f, 0f, DELAY_SHOW_ANIM).setOnUpdate(UpdateAlPhaBadgeRewardButton);
		yield return new WaitForSeconds(0.125f);
		StartCoroutine("ActionEffectRewardButton");
	}

	public void PlayBGSound()
	{
		// With no reward set, an empty id is passed, and the music falls back to home BGM if the
		// lookup finds nothing.
		string id = (UserCollectionReward != null) ? UserCollectionReward.Id : string.Empty;
		PlayBGSoundCollectionComple(id);
	}
}
