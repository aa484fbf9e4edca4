/*
 * Drives the gacha screen. It builds the list of available gachas from GachaService, tracks the
 * selected banner in currentChoice, and stores the selected position in PlayerPrefs through Index.
 * PassParams picks the starting Index from its arguments. BeforeShow builds or reselects the
 * scroll view, and AfterShow scrolls to Index and may open a roll or one-time package dialog.
 * Clicking a banner runs OnClickChoiceGacha, then ChangeGacha and CheckChoiceCurrentGachaAction,
 * which swap the info panel by gacha type. The buy buttons check box capacity and currency before
 * opening confirmation dialogs, and LockFooter locks or unlocks the footer around these flows. The
 * hide callbacks stop the looping coroutines and release cached textures.
 */
using System.Collections;
using System.Collections.Generic;
using Foundation.Databinding.View;
using UnityEngine;
using AppData;
using UnityEngine.UI;

#region Define


#endregion

#region Partial ViewModel

public partial class SceneGachaViewModel
{
	#region UI Binding Properties

	/// <summary>
	/// Image id of the selected gacha, written by ShowImageIconOnGacha.
	/// </summary>
	private string _imageGacha;

	public string ImageGacha
	{
		get
		{
			return _imageGacha;
		}
		set
		{
			// The setter skips notification only when the stored value is non-empty and equal to
			// the new one. Setting "" or null twice in a row notifies both times.
			if (!string.IsNullOrEmpty(_imageGacha) && _imageGacha.Equals(value))
			{
				return;
			}

			_imageGacha = value;
			NotifyProperty("ImageGacha", value);
		}
	}

	private bool _isGachaMonster;

	/// <summary>
	/// The setter does not simply store the value. It recomputes both _isGachaMonster and _isShow
	/// from the tutorial state and currentChoice. Outside the tutorial, currentChoice must be
	/// non-null, because its MasterGacha is read unconditionally.
	/// </summary>
	public bool IsGachaMonster
	{
		get
		{
			return _isGachaMonster;
		}
		set
		{
			_isGachaMonster = value;
			// Reset first so that only the branches below can turn the box button on.
			_isShow = false;
			#region Switch GachaMonsterBox Button
			if (TutorialService.IsTutorial())
			{
				_isShow = true;
				_isGachaMonster = false;
			}
			else
			{
				// A gacha with BatchQuantity 0 always ends with _isGachaMonster false, whatever
				// value was requested.
				if (currentChoice.MasterGacha.BatchQuantity != 0)
				{
					// The first-time extra box replaces the monster flag only when it was
					// requested, the list is non-empty, and the user has not yet received it. In
					// that case _isShow becomes true and _isGachaMonster becomes false.
					if (_isGachaMonster && currentChoice.MasterGacha.FirstTimeExtraBoxList != null && currentChoice.MasterGacha.FirstTimeExtraBoxList.Count > 0)
					{
						var userInfo = SF.Get<UserInfoService>().FindOne();
						if (userInfo != null && !userInfo.IsReceivedGachaMonster && !TutorialService.IsTutorial())
						{
							_isShow = true;
							_isGachaMonster = false;
						}
					}
				}
				else
				{
					_isGachaMonster = false;
				}
			}
			#endregion

			// Set through the property so the IsShow binding is notified before IsGachaMonster.
			IsShow = _isShow;
			// Notifies the computed value, not the incoming one. Setting true during the tutorial
			// notifies false.
			NotifyProperty("IsGachaMonster", _isGachaMonster);
		}
	}

	private bool _isShowMission10;

	public bool IsShowMission10
	{
		get
		{
			return _isShowMission10;
		}
		set
		{
			_isShowMission10 = value;
			NotifyProperty("IsShowMission10", value);
		}
	}

	private bool _isShowMedalExchange;

	public bool IsShowMedalExchange
	{
		get
		{
			return _isShowMedalExchange;
		}
		set
		{
			_isShowMedalExchange = value;
			NotifyProperty("IsShowMedalExchange", value);
		}
	}

	private bool _isShowMultiSkillGacha;

	public bool IsShowMultiSkillGacha
	{
		get
		{
			return _isShowMultiSkillGacha;
		}
		set
		{
			_isShowMultiSkillGacha = value;
			NotifyProperty("IsShowMultiSkillGacha", value);
		}
	}

	/// <summary>
	/// Backing field for IsShow. The IsGachaMonster setter also writes it directly before
	/// republishing it through IsShow.
	/// </summary>
	private bool _isShow;

	public bool IsShow
	{
		get
		{
			return _isShow;
		}
		set
		{
			_isShow = value;
			NotifyProperty("IsShow", value);
		}
	}

	/// <summary>
	/// PassParams resets this to false and CheckDefault sets it to true. IsReadyShow exposes it to
	/// the SceneContext base.
	/// </summary>
	public bool _isReadyShow;

	public override bool IsReadyShow
	{
		get { return _isReadyShow; }
	}

	#endregion UI Binding Properties
}

#endregion
#region Define
public partial class SceneGachaViewModel : SceneContext
{
	/// <summary>
	/// PlayerPrefs key under which Index is persisted.
	/// </summary>
	private const string CURRENT_GACHA = "CurrentGacha";

	#endregion

	#region UI GameObject

	/// <summary>
	/// Highlight frame that is reparented onto whichever banner is selected.
	/// </summary>
	[SerializeField]
	public RectTransform frame;

	[SerializeField]
	public LoadImageBG loadImageBG;

	[SerializeField]
	public GameObject effectGachaBG;

	/// <summary>
	/// Mission 10 guide objects. Element 0 appears after OK on the mission dialog, elements from 1
	/// upward appear while the mission is pushed, and CheckPushMission hides element 2.
	/// </summary>
	[SerializeField]
	public List<GameObject> Mission10;

	[SerializeField]
	public LoopScrollViewGacha scrollViewGacha;

	[SerializeField]
	public GachaInfoViewModel gachaInfoViewModel;

	[SerializeField]
	public GachaStepUpInfoViewModel GachaStepUpInfoViewModel;

	[SerializeField]
	public GameObject gachaInfoGO;

	[SerializeField]
	public GameObject gachaStepUpInfoGO;

	[SerializeField]
	public CanvasGroup gachaInfoCanvasGroup;

	[SerializeField]
	public CanvasGroup gachaStepUpInfoCanvasGroup;

	[SerializeField]
	public GameObject gachaInfoBG;

	/// <summary>
	/// CheckMaxGuaranteeGacha positions and sizes this and GuaranteeGachaProgress.
	/// </summary>
	[SerializeField]
	public RectTransform GuaranteeGacha;
	[SerializeField]
	public RectTransform GuaranteeGachaProgress;

	[SerializeField]
	public AnimationFrameGachaControl animationFrameGachaControl;

	private AppData.UserInfo userInfo;
	private AppData.MasterMission mission;
	/// <summary>
	/// Gacha passed as the first of three PassParams arguments. ShowPopup uses it to reopen the
	/// roll dialog.
	/// </summary>
	private AppData.MasterGacha masterGachaTemp;
	/// <summary>
	/// Selected banner. It is set by OnClickChoiceGacha and CheckChoiceCurrentGachaAction, and read
	/// by IsGachaMonster and FixedUpdate.
	/// </summary>
	private ChoiceGachaModel currentChoice;
	/// <summary>
	/// Third PassParams argument. ShowPopup treats 1 as a single roll and any other value as a
	/// batch.
	/// </summary>
	private int turn;
	/// <summary>
	/// False until the first BeforeShow calls Init. After that, BeforeShow rebuilds only when the
	/// list has changed.
	/// </summary>
	private bool init;
	public List<MasterGacha> listMasterGacha = new List<MasterGacha>();
	/// <summary>
	/// Set true for step-up gachas in PassParams and by HideGacha. ShowPopup stops early while it
	/// is false.
	/// </summary>
	private bool isLoad;
	/// <summary>
	/// Limits the medal help and push-mission check to once per PassParams call.
	/// </summary>
	private bool ShowHelp;
	/// <summary>
	/// True only after a three-argument PassParams. It makes AfterShowGacha run ShowPopup and locks
	/// the footer meanwhile; ShowPopup clears it.
	/// </summary>
	private bool isHaveGacha;
	/// <summary>
	/// Records that the special shop was opened while its new badge showed, so AfterHide can save
	/// that state.
	/// </summary>
	private bool isInSpecialShop;
	/// <summary>
	/// Double-click guard for the special shop link, reset in AfterShow.
	/// </summary>
	public bool isClickedLinkToSpecialShop;
	/// <summary>
	/// Double-click guard for banner changes. It is cleared on early returns or by
	/// DelayClickChangeGacha one second later, and the buy buttons ignore clicks while it is set.
	/// </summary>
	public bool isClickChangeGacha;

	public GameObject leftMonster;
	public GameObject leftBanner;

	public Sprite blankFeature;
	public MultiGachaSkillViewModel MultiGachaSkillViewModel;
	/// <summary>
	/// Images reset to blankFeature in AfterHide.
	/// </summary>
	public List<Image> listImage = new List<Image>();
	/// <summary>
	/// Ensures the mission dialog is scheduled only once, until hide or until a non rare-skill
	/// gacha is selected.
	/// </summary>
	private bool isShowMission;
	/// <summary>
	/// Most recently clicked banner, as read from the binding context.
	/// </summary>
	public ChoiceGachaModel choice;

	#endregion
	/// <summary>
	/// Seconds the LockScreenGacha overlay stays up after AfterShow.
	/// </summary>
	public float timeUnLockScreen = 1f;
	#region Life cycles

	/// <summary>
	/// Kept in PlayerPrefs rather than in a field, so the selection survives leaving and reentering
	/// the scene. It defaults to 0 when the key is absent.
	/// </summary>
	public int Index
	{
		get
		{
			return PlayerPrefs.GetInt(CURRENT_GACHA, 0);
		}
		set
		{
			PlayerPrefs.SetInt(CURRENT_GACHA, value);
		}
	}

	protected override FooterButtonType ActiveFooterButton
	{
		get { return FooterButtonType.GACHA; }
	}
	protected override void OnApplicationQuit()
	{
		base.OnApplicationQuit();
		// Quitting forgets the last selected gacha.
		Index = 0;
	}
	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			// Only going into pause resets the position; resuming leaves it alone.
			Index = 0;
		}
	}

	/// <summary>
	/// In the tutorial, downloads are paused here and resumed in AfterHide.
	/// </summary>
	private void Start()
	{
		if (TutorialService.IsTutorial())
		{
			TutorialManager.Instance.PauseDownloadThread = true;
		}
		SceneManager.Instance.ShowLoading(true, true);
	}

	/// <summary>
	/// Accepted argument shapes are: one string (a gacha id or a campaign/link constant), three
	/// items (MasterGacha, an unread item, int turn), or none. Null or empty arguments reset Index
	/// to 0. Two, or four or more, arguments leave Index as stored.
	/// </summary>
	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		ShowHelp = false;
		_isReadyShow = false;
		var isTutorial = TutorialService.IsTutorial();

		if (isTutorial)
		{
			// In the tutorial, any passed arguments are discarded and the entry with id "99999" is
			// selected.
			args = new object[] { "99999" };
			try
			{
				userInfo = SF.Get<UserInfoService>().FindOne();
				// A user with 0 diamonds could not roll in the tutorial, because the roll checks
				// diamonds, so 5 free diamonds are granted first.
				if (userInfo != null && userInfo.Diamond == 0) // Neu ng dung thoat hoi chung truoc -> k co kim cuong -> vao tutorial se k roll duoc vi check khi roll
				{
					userInfo.SetDiamondFree(5); // add them 5 kim cuong
					SF.Get<UserInfoService>().UpdateUserInfo(userInfo);
				}
			}
			catch
			{
				// A failure here is only logged; PassParams continues.
				Logger.Log("Bug Get check 5 Diamond In Tutorial Step Gacha");
			}
		}

		if (args != null && args.Length == 1)
		{
			// The cast requires a string, so a single non-string argument throws.
			var id = (string)args[0];
			listMasterGacha = SF.Get<GachaService>().GetAllGachaAvailable(isTutorial);

			// Nếu đang không trong tutorial thì loại bỏ cúp liên bang(Guide gacha)
			if (!isTutorial)
			{
				// Only the first matching entry is removed, so the indices below refer to the
				// filtered list.
				for (var i = 0; i < listMasterGacha.Count; i++)
				{
					if (listMasterGacha[i].Id == "99999")
					{
						listMasterGacha.RemoveAt(i);
						break;
					}
				}
			}

			// Falls back to 0 when the id is absent. For example, an id not found in a three-entry
			// list selects the first gacha.
			Index = 0;
			for (var i = 0; i < listMasterGacha.Count; i++)
			{
				if (listMasterGacha[i].Id == id)
				{
					Index = i;
					break;
				}
			}
		}
		else if (args != null && args.Length >= 2)
		{
			if (args.Length == 3)
			{
				isHaveGacha = true;
				// args[1] is never read; only the gacha and the turn count matter.
				masterGachaTemp = (AppData.MasterGacha)args[0];
				turn = (int)args[2];
				listMasterGacha = SF.Get<GachaService>().GetAllGachaAvailable(isTutorial);
				// Multi-skill gachas are matched by type rather than id, so the first multi-skill
				// entry wins. If nothing matches, Index keeps its stored value.
				if (masterGachaTemp.GachaType == GachaTypeEnum.MULTI_SKILL_GACHA)
				{
					for (var i = 0; i < listMasterGacha.Count; i++)
					{
						if (listMasterGacha[i].GachaType == GachaTypeEnum.MULTI_SKILL_GACHA)
						{
							Index = i;
							break;
						}
					}
				}
				else
				{
					for (var i = 0; i < listMasterGacha.Count; i++)
					{
						if (listMasterGacha[i].Id == masterGachaTemp.Id)
						{
							Index = i;
							break;
						}
					}
				}
				if (masterGachaTemp.GachaType == GachaTypeEnum.GACHA_STEPUP)
				{
					isLoad = true;
				}

			}
		}
		else
		{
			Index = 0;
		}
		// The footer stays locked until ShowPopup or CheckFullBox unlocks it.
		if (isHaveGacha)
		{
			LockFooter(true);
		}

		// Runs after the id search above. A matching constant overrides Index with the first entry
		// of the corresponding type.
		if (args != null && args.Length == 1)
		{
			if (args[0].ToString() == GameDefine.CAMPAIGN_GACHA_SKILL_FREE)
			{
				for (var i = 0; i < listMasterGacha.Count; i++)
				{
					if (listMasterGacha[i].GachaType == GachaTypeEnum.MULTI_SKILL_GACHA)
					{
						Index = i;
						break;
					}
				}
			}
			else if (args[0].ToString() == GameDefine.GACHA_FRIEND_LINK)
			{
				for (var i = 0; i < listMasterGacha.Count; i++)
				{
					if (listMasterGacha[i].GachaType == GachaTypeEnum.FRIEND_GACHA)
					{
						Index = i;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs before the scene becomes visible. It refreshes the scroll view, then either rebuilds
	/// the banner list or reselects the stored Index.
	/// </summary>
	public override void BeforeShow()
	{
		base.BeforeShow();
		CheckMaxGuaranteeGacha();
		if (scrollViewGacha != null)
		{
			scrollViewGacha.CheckFreeGacha();
			scrollViewGacha.ScaleGuaranteeGacha();
			scrollViewGacha.ScaleButtonLinkSpecialShopToZero();
		}

		CommonLogicManager.Instance.IsPlayGachaCampaign = false;

		// Started by name so that StopCoroutine("LocalXExpire") in AfterHide can stop it.
		StartCoroutine("LocalXExpire");
		SceneManager.Instance.HideLoading();
		// Reassigning IsGachaMonster reruns its setter, so the box button is recomputed for the
		// current choice.
		if (IsShow)
		{
			IsGachaMonster = true;
		}

		isClickChangeGacha = false;
		Tutorial2.Instance.OnShowSceneGacha();
		scrollViewGacha.leftPanel.gameObject.SetActive(false);
		SceneManager.Instance.ClearAniGacha();
		loadImageBG.bgType = ContextBackgroundType.IMG_GACHA;
		loadImageBG.LoadImage(true);
		IsShowMission10 = false;
		TweenMaterialManager.Instance.PlayTweenByName("BlinkMonsterIcon");

		// The first show always calls Init. Later shows call CheckDefault only when
		// CheckGachaAvailable finds the list unchanged; otherwise Init rebuilds it.
		if (init && !CheckGachaAvailable())
		{
			CheckDefault();
		}
		else
		{
			init = true;
			Init();
		}
		scrollViewGacha.AutoMove();
		// Polls for list changes while shown; BeforeHide stops it by name.
		StartCoroutine("CheckDataChangeAction");
	}

	/// <summary>
	/// Every 5 seconds it checks for changes, then restarts itself under the same name so that a
	/// single StopCoroutine by name ends the loop.
	/// </summary>
	private IEnumerator CheckDataChangeAction()
	{
		yield return new WaitForSeconds(5f);

		CheckDataChange();

		StartCoroutine("CheckDataChangeAction");
	}

	/// <summary>
	/// Kiểm tra danh sách hiển thị hay chưa
	/// </summary>
	/// <returns></returns>
	private bool CheckGachaAvailable()
	{
		// Returns true when the list differs from the scroll view: no list, a different count, or
		// a different id at any position. It also reloads listMasterGacha as a side effect. For
		// example, service [A,B,C] against scroll [A,C,B] returns true at i = 1.
		var result = false;

		var isTutorial = TutorialService.IsTutorial();
		listMasterGacha = SF.Get<GachaService>().GetAllGachaAvailable(isTutorial);

		if (scrollViewGacha.listChoiceGacha == null)
		{
			result = true;
		}
		else if (scrollViewGacha.listChoiceGacha.Count != listMasterGacha.Count)
		{
			result = true;
		}
		else
		{
			for (var i = 0; i < listMasterGacha.Count; i++)
			{
				if (listMasterGacha[i].Id != scrollViewGacha.listChoiceGacha[i].MasterGacha.Id)
				{
					result = true;
					break;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Khởi tạo banner trên scroll view
	/// </summary>
	public void Init()
	{
		// Reloads the list and rebuilds every banner from it.
		var isTutorial = TutorialService.IsTutorial();

		listMasterGacha = SF.Get<GachaService>().GetAllGachaAvailable(isTutorial);
		scrollViewGacha.Init(listMasterGacha);
	}

	private void CheckDataChange()
	{
		// Only rebuilds while the scene is shown, so a hidden scene is left as is.
		if (Status == ContextStatus.SHOW)
		{
			if (CheckGachaAvailable())
			{
				Init();
			}
		}
	}

	/// <summary>
	/// Clears the shop guard, then starts the post-show sequence and the timed unlock of the
	/// overlay.
	/// </summary>
	public override void AfterShow()
	{
		base.AfterShow();
		isClickedLinkToSpecialShop = false;
		StartCoroutine("AfterShowGacha");
		StartCoroutine("UnLockScreen");
	}

	/// <summary>
	/// Hides the side panels and mission guides, cancels any pending Invoke of Init, and stops the
	/// change poll.
	/// </summary>
	public override void BeforeHide()
	{
		leftMonster.SetActive(false);
		leftBanner.SetActive(false);
		base.BeforeHide();

		scrollViewGacha.ClearEffectChangeMonster();
		if (Mission10 != null)
		{
			for (var i = 0; i < Mission10.Count; i++)
			{
				Mission10[i].SetActive(false);
			}
		}

		CancelInvoke("Init");
		StopCoroutine("CheckDataChangeAction");

		UILoading.Show(false);
	}

	/// <summary>
	/// Releases resources after hiding. Caches are cleared before Resources.UnloadUnusedAssets so
	/// their textures can be unloaded.
	/// </summary>
	public override void AfterHide()
	{
		base.AfterHide();

		StopCoroutine("LocalXExpire");

		if (TutorialService.IsTutorial())
		{
			TutorialManager.Instance.PauseDownloadThread = false;
		}

		StartCoroutine("HideGacha");

		TweenMaterialManager.Instance.StopTweenByName("BlinkMonsterIcon");
		isShowMission = false;

		ClearCaheGacha();

		AssetBundleManager.Instance.clearSkeletonGacha();

		Resources.UnloadUnusedAssets();

		// The new-gacha state is saved only when leaving for somewhere other than the roll
		// animation.
		if (SceneManager.Instance.NextState != ContextEnum.SCENE_ANIMATION_GACHA)
		{
			MainMenuViewModel.PublicInstance.SaveNewGacha();
		}

		for (var i = 0; i < listImage.Count; i++)
		{
			listImage[i].sprite = blankFeature;
		}

		MultiGachaSkillViewModel.ClearCacheBanner();

		IsShowMultiSkillGacha = false;

		scrollViewGacha.BackToDefaultPosition();

		IsShow = false;

		if (isInSpecialShop)
		{
			isInSpecialShop = false;
			SceneManager.Instance.MainMenuViewModel.SaveNewSpecialShop();
		}

		// Shows the overlay again so the next show starts covered until UnLockScreen removes it.
		LockScreenGacha.SetActive(true);
	}

	/// <summary>
	/// Spreads the teardown across frames, one step per yield. It also sets isLoad true and unlocks
	/// the footer.
	/// </summary>
	private IEnumerator HideGacha()
	{
		if (animationFrameGachaControl != null)
		{
			animationFrameGachaControl.StopAll();
		}

		yield return null;
		effectGachaBG.SetActive(false);
		yield return null;
		LockFooter(false);

		yield return null;
		isLoad = true;
		scrollViewGacha.StopAutoMove();

		yield return null;
		StopParticle(effectGachaBG);

		yield return null;
	}

	/// <summary>
	/// Includes inactive children and re-enables emission, which StopParticle turns off.
	/// </summary>
	private void PlayParticle(GameObject go)
	{
		go.SetActive(true);
		var particleSystems = go.GetComponentsInChildren<ParticleSystem>(true);
		foreach (var particle in particleSystems)
		{
			particle.Play();
			var em = particle.emission;
			em.enabled = true;
		}
	}

	private void StopParticle(GameObject go)
	{
		var particleSystems = go.GetComponentsInChildren<ParticleSystem>(true);
		foreach (var particle in particleSystems)
		{
			particle.Stop();
			var em = particle.emission;
			em.enabled = false;
		}
	}

	#endregion Life cycles

	/// <summary>
	/// Enables scrolling only when there are more than 4 gachas, and scrolls to Index only when
	/// there are more than 3. It then shows the info panel and background effects before deciding
	/// on a popup.
	/// </summary>
	private IEnumerator AfterShowGacha()
	{
		if (!scrollViewGacha.choiceGachaScrolRect.enabled && listMasterGacha != null && listMasterGacha.Count > 4)
		{
			scrollViewGacha.choiceGachaScrolRect.enabled = true;

			yield return null;
		}

		yield return null;
		if (listMasterGacha.Count > 3)
		{
			scrollViewGacha.MoveToGacha(Index);
		}

		leftMonster.SetActive(true);
		leftBanner.SetActive(true);
		scrollViewGacha.ShowGachaInfo();

		if (init)
		{
			// Frames control
			if (animationFrameGachaControl != null)
			{
				animationFrameGachaControl.ResetAll();
			}

			yield return null;

		}
		effectGachaBG.SetActive(true);
		yield return null;
		PlayParticle(effectGachaBG);
		yield return null;

		// A pending roll or a 5-day skill campaign goes to ShowPopup. Otherwise the first
		// available one-time package opens, and OnEndBuyPackage unlocks the footer afterwards;
		// with no package the footer unlocks at once.
		if (isHaveGacha || CommonLogicManager.Instance.IsPlay5DayGachaSkill)
		{
			StartCoroutine("ShowPopup");
			yield return null;
		}
		else
		{
			var listPackageShop = SF.Get<PopupShopService>().GetAvailablePopup();
			if (listPackageShop.Count > 0)
			{
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ONE_TIME_PACKAGE,
					 DialogContext.CreateCallBacks(new BaseContext.Callback(OnEndBuyPackage)), listPackageShop[0]);
			}
			else
			{
				LockFooter(false);
			}
		}
	}

	/// <summary>
	/// After DELAY_SHOW_ANIM it reopens the roll dialog for masterGachaTemp, but only if the scene
	/// is still shown. The 5-day skill campaign takes priority. When CheckFullBox returns true, it
	/// has already shown the dialog and unlocked the footer.
	/// </summary>
	private IEnumerator ShowPopup()
	{
		yield return new WaitForSeconds(DELAY_SHOW_ANIM);
		isHaveGacha = false;
		if (Status == ContextStatus.SHOW)
		{
			if (!isLoad)
			{
				isLoad = false;
				yield break;
			}

			if (CommonLogicManager.Instance.IsPlay5DayGachaSkill)
			{
				CommonLogicManager.Instance.IsPlay5DayGachaSkill = false;
				scrollViewGacha.StopAutoMove();
				var ugc = SF.Get<GachaCampaignService>().GetActiveGachaCampaign(GachaCampaignTypeEnum.GACHA_SKILL_BATCH, GachaShowTypeEnum.GACHA);
				if (ugc != null)
				{
					SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CAMPAIGN_GACHA_5_DAY_SKILL, null, GachaCampaignTypeEnum.GACHA_SKILL_BATCH, ugc, true);
				}
				LockFooter(false);
			}
			else if (!CheckFullBox(masterGachaTemp))
			{
				userInfo = SF.Get<UserInfoService>().FindOne();
				yield return null;
				// Friend gacha: a pending one-time package comes first. Otherwise the dialog opens
				// only if friend points cover one roll.
				if (masterGachaTemp.GachaType == GachaTypeEnum.FRIEND_GACHA)
				{
					var listPackageShop = SF.Get<PopupShopService>().GetAvailablePopup();
					if (listPackageShop.Count > 0)
					{
						SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ONE_TIME_PACKAGE,
							 DialogContext.CreateCallBacks(new BaseContext.Callback(OnEndBuyPackage)), listPackageShop[0]);
						yield return null;
					}
					else
					{
						if (userInfo.FriendPoint >= masterGachaTemp.Price)
						{
							if (turn == 1)
							{
								SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHA_FRIEND, null, masterGachaTemp,
									masterGachaTemp.Price, 1);
		
								yield return null;
							}
							else
							{
								// Element 2 of GetMinMaxTurn is used as the batch turn count. For
								// example, price 200 with 10 turns passes a cost of 2000.
								var maxTurnPlay = SF.Get<GachaService>().GetMinMaxTurn(masterGachaTemp.Id)[2];

								SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHA_FRIEND, null,
									masterGachaTemp, masterGachaTemp.Price * maxTurnPlay, maxTurnPlay);

								yield return null;
							}
						}
					}
					yield return null;
				}
				else if (masterGachaTemp.GachaType == GachaTypeEnum.GACHA_STEPUP)
				{
					// Step-up gachas skip the dialog and go straight to the step-up play.
					GachaStepUpInfoViewModel.OnClickPlayGachaStepUp();
				}
				else
				{
					var listPackageShop = SF.Get<PopupShopService>().GetAvailablePopup();
					if (listPackageShop.Count > 0)
					{
						SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ONE_TIME_PACKAGE,
							 DialogContext.CreateCallBacks(new BaseContext.Callback(OnEndBuyPackage)), listPackageShop[0]);
						yield return null;
					}
					else
					{
						// With turn 1 a free gacha opens no dialog. Any other turn value uses
						// BatchPrice and BatchQuantity.
						if (turn == 1)
						{
							if (masterGachaTemp.GachaType != GachaTypeEnum.FREE_GACHA)
							{
								SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHA_RARE, null, masterGachaTemp,
									masterGachaTemp.Price, 1);
								yield return null;
							}
						}
						else
						{
							SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHA_RARE, null,
								masterGachaTemp, masterGachaTemp.BatchPrice, masterGachaTemp.BatchQuantity);
						}

					}
					yield return null;
					yield return null;
				}
				yield return null;
				LockFooter(false);
			}
		}
		else
		{
			LockFooter(false);
		}
	}

	/// <summary>
	/// Dialog close callback that chains packages: while any remain, the next one opens with this
	/// same callback. When none are left, the header and footer are unblocked.
	/// </summary>
	public void OnEndBuyPackage(params object[] args)
	{
		SceneManager.Instance.HeaderViewModel.IsShowChangeDiamond = true;
		UserDataSyncService.InvokeIfNeeded();
		var listPackageShop = SF.Get<PopupShopService>().GetAvailablePopup();
		if (listPackageShop.Count > 0)
		{
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ONE_TIME_PACKAGE,
				 DialogContext.CreateCallBacks(new BaseContext.Callback(OnEndBuyPackage)), listPackageShop[0]);
		}
		else
		{
			SceneManager.Instance.HeaderViewModel.BlockScreen = false;
			LockFooter(false);
		}
	}

	/// <summary>
	/// Hàm clear, destroy cache của Gacha
	/// </summary>
	public void ClearCaheGacha(bool clearBG = true)
	{
		// clear & destroy ảnh đã tải về
		scrollViewGacha.ClearAllShadowAndImage();
		// Image cache of the banners. The background cache is kept when clearBG is false.
		TextureGachaManager.Instance.DestroyCache();
		if (clearBG)
		{
			loadImageBG.DestroyCache();
		}
	}

	/// <summary>
	/// If an exchange-rare-medal push mission exists, it clears the show-next flag, opens the start
	/// dialog and hides guide element 2. Otherwise it hides every guide object.
	/// </summary>
	private void CheckPushMission()
	{
		var missionService = SF.Get<MissionService>();

		var missionPushPlayGacha = missionService.CheckPushMission(SceneTypeEnum.EXCHANGE_RARE_MEDAL);

		if (missionPushPlayGacha != null)
		{
			CommonLogicManager.Instance.ShowNextMissionExchangeRareMedal = false;
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_START_MISSION, null, missionPushPlayGacha);
			Mission10[2].SetActive(false);
		}
		else
		{
			if (Mission10 != null)
			{
				for (var i = 0; i < Mission10.Count; i++)
				{
					Mission10[i].SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// When the pushed gacha mission is MISSION_10, it shows guides from index 1, disables
	/// scrolling and locks the footer. The dialog is scheduled once, 0.5 s later, through Invoke.
	/// </summary>
	private void CheckMisson10()
	{
		mission = SF.Get<MissionService>().CheckPushMission(SceneTypeEnum.PLAY_GACHA);

		if (mission != null && mission.Id == GameDefine.MISSION_10)
		{
			IsShowMission10 = true;
			if (!isShowMission)
			{
				Invoke("ShowDialogMission", 0.5f);
				isShowMission = true;
			}
			if (Mission10 != null)
			{
				for (var i = 1; i < Mission10.Count; i++)
				{
					Mission10[i].SetActive(true);
				}
			}
			// While IsShowMission10 is true, LockFooter(false) keeps scrolling disabled and
			// returns without unlocking, so the footer stays locked.
			scrollViewGacha.choiceGachaScrolRect.enabled = false;

			LockFooter(true);
		}
		else
		{
			if (Mission10 != null)
			{
				for (var i = 0; i < Mission10.Count; i++)
				{
					Mission10[i].SetActive(false);
				}
			}
		}
	}
	/// <summary>
	/// Checks Status because the scene may have hidden during the Invoke delay.
	/// </summary>
	private void ShowDialogMission()
	{
		if (Status == ContextStatus.SHOW)
		{
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_START_MISSION, DialogContext.CreateCallBacks(
					   new BaseContext.Callback(OnClickOKMission)), mission);
		}
	}

	public void OnClickOKMission(params object[] args)
	{
		// Guide element 0 appears only after OK, and only if the mission is still MISSION_10.
		if (mission != null && mission.Id == GameDefine.MISSION_10)
		{
			Mission10[0].SetActive(true);
		}
	}

	/// <summary>
	/// Reselects the banner at Index. Campaign banners reset Index to 0 because clicking them opens
	/// a dialog instead of selecting them. An out-of-range Index selects entry 0 but leaves Index
	/// unchanged (for example, 7 with 5 entries). With a null or empty list nothing is selected,
	/// but the scene is still marked ready.
	/// </summary>
	public void CheckDefault()
	{
		if (scrollViewGacha.listChoiceGacha != null && scrollViewGacha.listChoiceGacha.Count > Index)
		{
			if (scrollViewGacha.listChoiceGacha[Index].MasterGacha.GachaType == GachaTypeEnum.GACHA_CAMPAIGN_MONSTER
			    || scrollViewGacha.listChoiceGacha[Index].MasterGacha.GachaType == GachaTypeEnum.GACHA_CAMPAIGN_SKILL)
			{
				Index = 0;
			}

			CheckChoiceCurrentGacha(scrollViewGacha.listChoiceGacha[Index]);
		}
		else if (scrollViewGacha.listChoiceGacha != null && scrollViewGacha.listChoiceGacha.Count <= Index &&
		         scrollViewGacha.listChoiceGacha.Count > 0)
		{
			CheckChoiceCurrentGacha(scrollViewGacha.listChoiceGacha[0]);
		}

		leftMonster.SetActive(false);
		leftBanner.SetActive(false);
		_isReadyShow = true;
	}

	public void OnClickOffDialgCampaign(params object[] args)
	{
		scrollViewGacha.AutoMove();
	}

	#region Event Functions

	/// <summary>
	/// Campaign banners open their campaign dialog and leave the selection unchanged. Clicking the
	/// current gacha does nothing. Otherwise the frame moves immediately and the heavy work runs in
	/// ChangeGacha once the info panel has hidden.
	/// </summary>
	public void OnClickChoiceGacha(BindingContext bind)
	{
		if (bind.DataInstance != null && !isClickChangeGacha)
		{
			isClickChangeGacha = true;
			choice = (ChoiceGachaModel)bind.DataInstance;
			if (choice.MasterGacha.GachaType == GachaTypeEnum.GACHA_CAMPAIGN_MONSTER)
			{
				isClickChangeGacha = false;
				// Dialog campain gacha monster
				scrollViewGacha.StopAutoMove();
				var ugc = SF.Get<GachaCampaignService>().GetActiveGachaCampaign(GachaCampaignTypeEnum.GACHA_MONSTER_BATCH, GachaShowTypeEnum.HOME);
				if (ugc != null)
				{
					SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CAMPAIGN_GACHA_5_DAY_MONSTER, null, GachaCampaignTypeEnum.GACHA_MONSTER_BATCH, ugc);
				}
				return;
			}
			else if (choice.MasterGacha.GachaType == GachaTypeEnum.GACHA_CAMPAIGN_SKILL)
			{
				isClickChangeGacha = false;
				// Dialog campain gacha skill
				scrollViewGacha.StopAutoMove();
				var ugc = SF.Get<GachaCampaignService>().GetActiveGachaCampaign(GachaCampaignTypeEnum.GACHA_SKILL_BATCH, GachaShowTypeEnum.HOME);
				if (ugc != null)
				{
					SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CAMPAIGN_GACHA_5_DAY_SKILL, null, GachaCampaignTypeEnum.GACHA_SKILL_BATCH, ugc);
				}
				return;
			}

			if (currentChoice != null && currentChoice.MasterGacha.Id.Equals(choice.MasterGacha.Id))
			{
				isClickChangeGacha = false;
				return;
			}

			scrollViewGacha.ScaleGachaDetail();
			scrollViewGacha.ScaleGuaranteeGacha();
			scrollViewGacha.ScaleButtonLinkSpecialShopToZero();

			// Assigned before ChangeGacha, so CheckChoiceCurrentGachaAction sees the same id and
			// skips its own cache clear; ChangeGacha clears the cache itself.
			currentChoice = choice;

			if (currentChoice.MasterGacha.GachaType == GachaTypeEnum.RARE_SKILL_GACHA)
			{
				CheckMisson10();
			}

			ShowImageIconOnGacha(currentChoice.MasterGacha);
			
			frame.transform.SetParent(currentChoice.gameObject.transform, false);
			frame.anchoredPosition = Vector2.zero;
			frame.transform.SetSiblingIndex(1);
			
			scrollViewGacha.HideGachaInfo(() => { StartCoroutine(ChangeGacha(choice)); });
			// Keeps further banner and buy clicks blocked for one second.
			Invoke("DelayClickChangeGacha", 1f);
		}
	}

	private void DelayClickChangeGacha()
	{
		isClickChangeGacha = false;
	}

	/// <summary>
	/// Clears skeleton and texture caches, then selects the new gacha and syncs Index. Medal gachas
	/// keep auto-scrolling and skip ShowGachaInfo.
	/// </summary>
	private IEnumerator ChangeGacha(ChoiceGachaModel choice)
	{
		AssetBundleManager.Instance.clearSkeletonGacha();
		yield return null;
		TextureGachaManager.Instance.DestroyCache();
		yield return null;
		if (choice.MasterGacha.GachaType != GachaTypeEnum.RARE_MEDAL)
		{
			scrollViewGacha.StopAutoMove();
			yield return null;
		}

		if (choice != null)
		{
			CheckChoiceCurrentGacha(currentChoice);
			yield return null;
			for (var i = 0; i < listMasterGacha.Count; i++)
			{
				if (listMasterGacha[i].Id == currentChoice.MasterGacha.Id)
				{
					Index = i;
					break;
				}

				// Yields once per non-matching entry, so a match at position 3 takes three extra
				// frames to set Index.
				yield return null;
			}
		}

		yield return null;
		if (choice.MasterGacha.GachaType != GachaTypeEnum.RARE_MEDAL)
		{
			scrollViewGacha.ShowGachaInfo();
		}
	}

	/// <summary>
	/// Returns true and shows the matching full-box dialog when the roll cannot fit. Friend gachas
	/// check both monster and skill boxes, while rare skill and rare monster gachas check only
	/// their own box. Other types always return false. Each true result also unlocks the footer.
	/// </summary>
	private bool CheckFullBox(MasterGacha _masterGacha)
	{
		if (_masterGacha.GachaType == GachaTypeEnum.FRIEND_GACHA)
		{
			if (SF.Get<UserInfoService>().isMonsterBoxFull(0))
			{
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_MONSTER_BOX);
				LockFooter(false);
				return true;
			}

			if (SF.Get<UserInfoService>().isSkillBoxFull(0))
			{
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_SKILL_BOX);
				LockFooter(false);
				return true;
			}
		}

		if (SF.Get<UserInfoService>().isSkillBoxFullGachaRare() &&
		    _masterGacha.GachaType == GachaTypeEnum.RARE_SKILL_GACHA)
		{
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_SKILL_BOX);
			LockFooter(false);
			return true;
		}

		if (SF.Get<UserInfoService>().isMonsterBoxFullGachaRare() &&
		    _masterGacha.GachaType == GachaTypeEnum.RARE_MONSTER_GACHA)
		{
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_MONSTER_BOX);
			LockFooter(false);
			return true;
		}

		return false;
	}

	private void CheckChoiceCurrentGacha(ChoiceGachaModel _choice)
	{
		if (_choice != null)
		{
			// Null choices are ignored; no coroutine starts.
			StartCoroutine(CheckChoiceCurrentGachaAction(_choice));
		}
	}

	/// <summary>
	/// Applies a selection. It refreshes the mission guides and icon, then switches panels by type:
	/// medal exchange, multi-skill, step-up panel, or the normal info panel. Finally it moves the
	/// frame and recomputes the monster box flag.
	/// </summary>
	private IEnumerator CheckChoiceCurrentGachaAction(ChoiceGachaModel _choice)
	{
		// The texture cache is cleared only when the selection really changes id.
		if (currentChoice != null && currentChoice.MasterGacha.Id != _choice.MasterGacha.Id)
		{
			TextureGachaManager.Instance.DestroyCache();
			yield return null;
		}

		currentChoice = _choice;

		#region New Gacha Mission

		if (currentChoice.MasterGacha.GachaType == GachaTypeEnum.RARE_SKILL_GACHA)
		{

			CheckMisson10();
		}
		else
		{
			IsShowMission10 = false;
			isShowMission = false;

			if (Mission10 != null)
			{
				for (var i = 1; i < Mission10.Count; i++)
				{
					Mission10[i].SetActive(false);
				}
			}
		}

		#endregion

		ShowImageIconOnGacha(currentChoice.MasterGacha);

		yield return null;
		scrollViewGacha.StopAutoMove();
		yield return null;
		if (currentChoice.MasterGacha.GachaType == GachaTypeEnum.RARE_MEDAL)
		{
			if (IsShowMultiSkillGacha)
			{
				IsShowMultiSkillGacha = false;
			}
			IsShowMedalExchange = true;
			SceneManager.Instance.MyPageRealScene.EventControl.enabled = true;

			// The help and push-mission check run once per PassParams. Help opens automatically
			// unless the user preference flag is set.
			if (!ShowHelp)
			{
				ShowHelp = true;
				if (!SF.Get<UserPreferenceService>().GetBool(GameDefine.HELP_BOX_EXCHANGE_MEDAL))
				{
					OnClickHelpButton();
				}
				if (CommonLogicManager.Instance.ShowNextMissionExchangeRareMedal)
				{
					CheckPushMission();
				}
			}

			yield return null;
		}
		else if (currentChoice.MasterGacha.GachaType == GachaTypeEnum.MULTI_SKILL_GACHA)
		{
			if (IsShowMedalExchange)
			{
				IsShowMedalExchange = false;
			}
			IsShowMultiSkillGacha = true;
		}
		else if (currentChoice.MasterGacha.GachaType == GachaTypeEnum.GACHA_STEPUP)
		{
			gachaInfoBG.SetActive(false);
			yield return null;
			gachaInfoGO.SetActive(false);
			yield return null;
			gachaStepUpInfoGO.SetActive(true);
			yield return null;
			if (IsShowMedalExchange)
			{
				IsShowMedalExchange = false;
			}
			if (IsShowMultiSkillGacha)
			{
				IsShowMultiSkillGacha = false;
			}
			GachaStepUpInfoViewModel.UpdateData(currentChoice.MasterGacha);
			yield return null;
			// The step-up banner shows the step returned by GetGachaStep and is skipped when that
			// returns null.
			var MasterGachaStep = SF.Get<GachaService>().GetGachaStep(currentChoice.MasterGacha);
			if (MasterGachaStep != null)
			{
				scrollViewGacha.InitGachaBaner(MasterGachaStep);
				yield return null;
			}
		}
		else
		{
			gachaStepUpInfoGO.SetActive(false);
			yield return null;
			gachaInfoBG.SetActive(true);
			yield return null;
			gachaInfoGO.SetActive(true);
			yield return null;
			if (IsShowMedalExchange)
			{
				IsShowMedalExchange = false;
			}
			if (IsShowMultiSkillGacha)
			{
				IsShowMultiSkillGacha = false;
			}
			gachaInfoViewModel.UpdateMasterGacha(currentChoice.MasterGacha);
			yield return null;
			scrollViewGacha.InitGachaBaner(currentChoice.MasterGacha);
			yield return null;
		}

		// worldPositionStays false makes the frame take local coordinates under the banner.
		// Sibling index 1 places it just above the banner's first child.
		frame.transform.SetParent(currentChoice.gameObject.transform, false);
		frame.anchoredPosition = Vector2.zero;
		frame.transform.SetSiblingIndex(1);

		yield return null;
		// Recomputed after every selection so the first-time box button follows the gacha type.
		if (currentChoice.MasterGacha.GachaType == GachaTypeEnum.RARE_MONSTER_GACHA)
		{
			IsGachaMonster = true;
		}
		else
		{
			IsGachaMonster = false;
		}
	}
	#endregion


	#region Event Change Buy Items

	/// <summary>
	/// Single roll. Guards come first, then box capacity. Free gachas play at once and switch to
	/// the animation scene. Friend gachas need points for one roll. Other gachas compare diamonds
	/// against the discounted price, if any.
	/// </summary>
	public void OnClickOneGacha()
	{
		if (isClickChangeGacha || gachaInfoViewModel == null || gachaInfoViewModel.IsDeActiveButtonBuy1)
		{
			return;
		}

		userInfo = SF.Get<UserInfoService>().FindOne();

		if (CheckFullBox(gachaInfoViewModel.MasterGacha))
		{
			return;
		}

		// Check free gach
		if (gachaInfoViewModel.MasterGacha.GachaType == GachaTypeEnum.FREE_GACHA)
		{
			gachaInfoViewModel.StopCheckFree();
			var res = SF.Get<GachaService>().PlayFreeGacha(gachaInfoViewModel.MasterGacha.Id);
			if (res.result != BusinessResult.FAIL)
			{
				SceneManager.Instance.SwitchStateWithRef(
					 ContextEnum.SCENE_ANIMATION_GACHA,
					 res.userMonsterLst, res.userSkillJewelLst, 1, gachaInfoViewModel.MasterGacha.Id,
					 AniGachaType.MONSTER, gachaInfoViewModel.MasterGacha, res.ListUserMaterialGacha());

			}
			else
			{
				Hide();
				SceneManager.Instance.HideLoading();
				// On failure the scene hides, and closing the message reinitializes the gacha
				// scene.
				SceneManager.Instance.ShowMessageDialog(" ", res.errorMessage, args => { SceneManager.Instance.InitGacha(); });
				SceneManager.Instance.SkipShowSystemDialog = false;
			}
		}
		else if (gachaInfoViewModel.MasterGacha.GachaType == GachaTypeEnum.FRIEND_GACHA)
		{
			if (userInfo.FriendPoint < gachaInfoViewModel.MasterGacha.Price)
			{
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHA_FRIEND_NOT_ENOUGH_FRIEND_POINT);
			}
			else
			{
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHA_FRIEND, null, gachaInfoViewModel.MasterGacha, gachaInfoViewModel.MasterGacha.Price, 1);
			}
		}
		else
		{
			var discountPrice = SF.Get<GachaService>().GetDiscountPrice(gachaInfoViewModel.MasterGacha.Id);

			var price = gachaInfoViewModel.MasterGacha.Price;
			// -1 means no discount. For example, Price 50 with discount 30 checks diamonds against
			// 30.
			if (discountPrice != -1)
			{
				price = discountPrice;
			}

			if (userInfo.Diamond < price)
			{
				if (gachaInfoViewModel.MasterGacha.GachaType == GachaTypeEnum.RARE_SKILL_GACHA)
				{
					var mission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_10);
					// While mission 10 is in progress (status neither NONE nor COMPLETED), the
					// roll dialog opens instead of the not-enough-diamonds dialog.
					if (mission != null && mission.StatusType != MissionStatusTypeEnum.NONE && mission.StatusType != MissionStatusTypeEnum.COMPLETED)
					{
						Mission10[0].SetActive(false);
						SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHA_RARE,
							 DialogContext.CreateCallBacks(
								  new BaseContext.Callback(OnClickOKMission)), gachaInfoViewModel.MasterGacha,
							 gachaInfoViewModel.MasterGacha.Price, 1);
						return;
					}
				}
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHA_RARE_NOT_ENOUGH_DIAMOND);
			}
			else if (TutorialService.IsTutorial())
			{
				var m = gachaInfoViewModel.MasterGacha;

				// In the tutorial the roll goes through Tutorial2 without a confirmation dialog,
				// and success finishes the gacha tutorial step.
				var res = Tutorial2.Instance.PlayGacha(m);

				if (res.result != BusinessResult.FAIL)
				{
					TutorialService.SetFinishStep(TutorialFinishStep.GACHA);
				}
				else
				{
					SceneManager.Instance.ShowMessageDialog(" ", res.errorMessage, args => SceneManager.Instance.InitGacha());
				}
			}
			else
			{
				Mission10[0].SetActive(false);
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHA_RARE,
					 DialogContext.CreateCallBacks(
						  new BaseContext.Callback(OnClickOKMission)), gachaInfoViewModel.MasterGacha,
					 gachaInfoViewModel.MasterGacha.Price, 1);
			}
		}
	}

	/// <summary>
	/// Batch roll; disabled in the tutorial. Friend gachas need points for one roll and then offer
	/// the maximum turn count. Other gachas need diamonds for BatchPrice.
	/// </summary>
	public void OnClickBatchGacha()
	{
		if (isClickChangeGacha || gachaInfoViewModel == null || gachaInfoViewModel.MasterGacha == null)
		{
			return;
		}

		if (TutorialService.IsTutorial())
		{
			return;
		}

		userInfo = SF.Get<UserInfoService>().FindOne();

		if (CheckFullBox(gachaInfoViewModel.MasterGacha))
		{
			return;
		}

		if (gachaInfoViewModel.MasterGacha.GachaType == GachaTypeEnum.FRIEND_GACHA)
		{
			if (userInfo.FriendPoint < gachaInfoViewModel.MasterGacha.Price)
			{
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHA_FRIEND_NOT_ENOUGH_FRIEND_POINT);
			}
			else
			{
				var maxTurnPlay = SF.Get<GachaService>().GetMinMaxTurn(gachaInfoViewModel.MasterGacha.Id)[2];
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHA_FRIEND, null,
					gachaInfoViewModel.MasterGacha, gachaInfoViewModel.MasterGacha.Price * maxTurnPlay,
					maxTurnPlay);
			}
		}
		else
		{
			if (userInfo.Diamond < gachaInfoViewModel.MasterGacha.BatchPrice)
			{
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHA_RARE_NOT_ENOUGH_DIAMOND);
			}
			else
			{
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHA_RARE, null,
					gachaInfoViewModel.MasterGacha, gachaInfoViewModel.MasterGacha.BatchPrice,
					gachaInfoViewModel.MasterGacha.BatchQuantity);
			}
		}
	}
	#endregion


	public void OnClickHelpButton()
	{
		// Help page address built from the server URL, the medal help page id and the standard web
		// parameters.
		var url = SettingHelper.SERVER_URL + "/web/page?id=" + GameDefine.HELP_EXCHANGE_MEDAL + "&" +
		          SettingHelper.WebParam();
		SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpExchangeMedal, url);
	}

	public void FixedUpdate()
	{
		// Banner alpha is updated every physics step, except while the medal exchange is selected.
		if (Status == ContextStatus.SHOW && currentChoice != null && currentChoice.MasterGacha.GachaType != GachaTypeEnum.RARE_MEDAL)
		{
			scrollViewGacha.UpdateAlpha();
		}
	}

	public void DidFinishPlayVideo()
	{
		Logger.Log("Call DidFinishPlayVideo");
		scrollViewGacha.AutoMove();
	}

	public void OnClickSpecialShop()
	{
		if (isClickedLinkToSpecialShop)
		{
			return;
		}
		// Blocks repeat clicks until AfterShow clears the flag.
		isClickedLinkToSpecialShop = true;
		SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SPECIAL_SHOP);
		// When the new badge was showing, AfterHide clears isInSpecialShop and calls
		// SaveNewSpecialShop.
		if (SceneManager.Instance.MainMenuViewModel.IsShowBadgeNewInSpecialShop)
			isInSpecialShop = true;
	}

	/// <summary>
	/// No effect during the tutorial. Footer buttons 0, 1 and 4 always follow _isLock. Buttons 2, 3
	/// and 5 follow it only while the version-selected mission still has status NONE.
	/// </summary>
	private void LockFooter(bool _isLock)
	{
		if (!TutorialService.IsTutorial())
		{
			if (IsShowMission10 && !_isLock)
			{
				scrollViewGacha.choiceGachaScrolRect.enabled = false;
				return;
			}

			SceneManager.Instance.MainMenuViewModel.FooterButtons[0].LockButton(_isLock);
			SceneManager.Instance.MainMenuViewModel.FooterButtons[1].LockButton(_isLock);

			var missionService = SF.Get<MissionService>();

			AppData.UserMission currentMission;

			if (!VersionControl.IsApplyPushMissionV2)
				currentMission = missionService.GetUserMission(GameDefine.MISSION_4);
			else
				currentMission = missionService.GetUserMission(GameDefine.MISSION_VER2_5);

			if (currentMission != null && currentMission.StatusType == MissionStatusTypeEnum.NONE)
			{
				SceneManager.Instance.MainMenuViewModel.FooterButtons[2].LockButton(_isLock);
				SceneManager.Instance.MainMenuViewModel.FooterButtons[3].LockButton(_isLock);
				SceneManager.Instance.MainMenuViewModel.FooterButtons[5].LockButton(_isLock);
			}
			SceneManager.Instance.MainMenuViewModel.FooterButtons[4].LockButton(_isLock);
		}
	}

	/// <summary>
	/// Bound value oscillating between 0 and 20, driven by LocalXExpire.
	/// </summary>
	private float _localXValue;

	public float LocalXValue
	{
		get
		{
			return _localXValue;
		}
		set
		{
			_localXValue = value;
			NotifyProperty("LocalXValue", value);
		}
	}

	public GameObject LockScreenGacha;

	/// <summary>
	/// One cycle lasts 1 s: a tween from 0 to 20 over 0.5 s, then back to 0. It then restarts
	/// itself by name until AfterHide stops it.
	/// </summary>
	private IEnumerator LocalXExpire()
	{
		LeanTween.value(gameObject, 0, 20, 0.5f).setOnUpdate(UpdateValue);
		yield return new WaitForSeconds(0.5f);
		LeanTween.value(gameObject, 20, 0, 0.5f).setOnUpdate(UpdateValue);

		yield return new WaitForSeconds(0.5f);
		StartCoroutine("LocalXExpire");
	}

	private void UpdateValue(float val)
{
		LocalXValue = val;
}
	/// <summary>
	/// Picks the guarantee box layout from the configured point condition: below 100 gives a 275 px
	/// wide box, and 100 or more gives 310 px shifted left. For example, 99 gives 275 and 100 gives
	/// 310. If the config is missing, the layout is left unchanged.
	/// </summary>
	public void CheckMaxGuaranteeGacha()
	{
		var commonResource = SF.Get<MasterAppSettingService>().GetConfig<CommonResource>();

		if (commonResource != null)
		{
			var GachaGuaranteePointCondition = commonResource.GachaGuaranteePointCondition;

			if (GachaGuaranteePointCondition < 100)
			{
				GuaranteeGacha.anchoredPosition = new Vector2(-170, -102);
				GuaranteeGacha.sizeDelta = new Vector2(275, 57);
				GuaranteeGachaProgress.anchoredPosition = new Vector2(-12, 0);
			}
			else
			{
				GuaranteeGacha.anchoredPosition = new Vector2(-155, -102);
				GuaranteeGacha.sizeDelta = new Vector2(310, 57);
				GuaranteeGachaProgress.anchoredPosition = new Vector2(-27, 0);
			}
		}
	}

	/// <summary>
	/// A null gacha leaves ImageGacha unchanged.
	/// </summary>
	public void ShowImageIconOnGacha(AppData.MasterGacha masterGacha)
	{
		if (masterGacha == null)
		{
			return;
		}

		ImageGacha = masterGacha.ImageId;
	}

	/// <summary>
	/// Covers the screen for timeUnLockScreen seconds after show, then uncovers it.
	/// </summary>
	private IEnumerator UnLockScreen()
	{
		LockScreenGacha.SetActive(true);
		yield return new WaitForSeconds(timeUnLockScreen);
		LockScreenGacha.SetActive(false);
	}
}
