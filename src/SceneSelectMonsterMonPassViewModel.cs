/*
 * Drives a screen where the player picks one or two reward monsters for a pass bonus package and
 * then buys it through an in-app purchase. PassParams receives the mode and the package, rebuilds
 * the monster list when the package changes, and resets the selection. Icon clicks move a frame
 * between the two slots, and each monster tap fills whichever slot is active. Confirm opens a
 * purchase dialog whose accept callback starts the purchase; the store reports back by method name
 * to InAppPurchaseSuccess or InAppPurchaseFailed, and a verify coroutine finishes the buy. The
 * static isInProgress flag blocks another purchase until one of those paths clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Foundation.Databinding.Model;
using static CommonObj;
using System.Linq;
using Foundation.Databinding.View;
using AppData;
using GarveTec;
using BriteLix;
using UI;

public class SceneSelectMonsterMonPassViewModel : SceneContext
{
	/// <summary>
	/// Shared by every instance. It is set when a purchase launches and cleared on failure, on a
	/// receipt that does not match, or when verification ends, so a second tap cannot start a
	/// parallel purchase.
	/// </summary>
	public static bool isInProgress = false;

	private MonsterService monsterService = SF.Get<MonsterService>();
	private PassBonusService passBonusService = SF.Get<PassBonusService>();
	private ShopService shopService = SF.Get<ShopService>();
	private UserPreferenceService preferenceService = SF.Get<UserPreferenceService>();

	/// <summary>
	/// The slot that receives the next selection: 1 for the first monster, 2 for the second.
	/// ResetUi puts it back to 1.
	/// </summary>
	private int SelectedType = 1;
	public Transform FrameSelect;

	public ObservableCollection<RecommendMonster> ListRewardMonster = new ObservableCollection<RecommendMonster>();

	[SerializeField]
	private AppData.MasterPassBonus _passBonusPackage;

	[SerializeField]
	private string _monsterFirst = string.Empty;

	[SerializeField]
	private string _monsterSecond = string.Empty;

	[SerializeField]
	private bool _isBlockMonsterSecond = false;

	/// <summary>
	/// Only PassParams can set this back to true; OnAgreeSwitchToDouble can turn it to false
	/// mid-screen.
	/// </summary>
	private bool IsSingleMode = true;

	/// <summary>
	/// An empty id means the slot is unfilled, and OnClickConfirm checks for that before allowing
	/// the purchase.
	/// </summary>
	private string Monster1stId = string.Empty;
	private string Monster2ndId = string.Empty;

	/// <summary>
	/// The id of the package whose monsters are already in ListRewardMonster, so reopening with the
	/// same package skips reloading the list.
	/// </summary>
	private string PrePassBonusId = string.Empty;

	/// <summary>
	/// Captured on each PassParams and passed on to both the confirm dialog and BuyPassBonus.
	/// </summary>
	private bool isContinue = false;

	protected override FooterButtonType ActiveFooterButton {
		get {
			return FooterButtonType.SHOP;
		}
	}

	public AppData.MasterPassBonus PassBonusPackage {
		get {
			return this._passBonusPackage;
		}
		set {
			this._passBonusPackage = value;
			NotifyProperty ("PassBonusPackage", value);
		}
	}

	public string MonsterFirst {
		get {
			return this._monsterFirst;
		}
		set {
			this._monsterFirst = value;
			NotifyProperty ("MonsterFirst", value);
		}
	}

	public string MonsterSecond {
		get {
			return this._monsterSecond;
		}
		set {
			this._monsterSecond = value;
			NotifyProperty ("MonsterSecond", value);
		}
	}

	public bool IsBlockMonsterSecond {
		get {
			return this._isBlockMonsterSecond;
		}
		set {
			this._isBlockMonsterSecond = value;
			NotifyProperty ("IsBlockMonsterSecond", value);
		}
	}

	public override void BeforeLoad ()
	{
		base.BeforeLoad ();

		OnBtnBackClick += OnClickButtonBack;

		IsAddHistory = false;
	}

	public override void PassParams (params object[] args)
	{
		base.PassParams (args);

		// args[0] must stringify to "True" or "False" (case-insensitive), or Boolean.Parse throws;
		// args[1] is the package.
		IsSingleMode = Boolean.Parse (args [0].ToString ());

		PassBonusPackage = args [1] as AppData.MasterPassBonus;

		isContinue = passBonusService.IsHaveContinueReward ();

		// InitListMonster only appends, so it runs only when the package differs from the last one
		// shown.
		if (PassBonusPackage.Id != PrePassBonusId) {
			PrePassBonusId = PassBonusPackage.Id;
			InitListMonster ();
		}

		// Selections reset on every open, even when the list is kept.
		ResetUi ();
	}

	public override void BeforeShow ()
	{
		base.BeforeShow ();

		if (IsSingleMode) {
			ChangeHeaderName(GameDefine.PASS_BONUS_TITLE_SINGLE);
		} else {
			ChangeHeaderName(GameDefine.PASS_BONUS_TITLE_DOUBLE);
		}

		// Started by name so that AfterHide can stop it with the same string.
		StartCoroutine ("AlphaExpire");
	}

	public override void AfterHide ()
	{
		base.AfterHide ();

		StopCoroutine ("AlphaExpire");
	}

	public void InitListMonster () {
		var listMonster = this.PassBonusPackage.MonsterChoiceSorted;

		// Choices without a master record are skipped, so the list can be shorter than
		// MonsterChoiceSorted; its order follows that sorted list.
		foreach (ItemContentPriority MonContent in listMonster) {
			AppData.MasterMonster monData = monsterService.FindMasterMonsterById (MonContent.Id);

			if (monData != null) {
				ListRewardMonster.Add (new RecommendMonster (monData, false, MonContent.Content, false, 0, false));
			}
		}
	}

	public void ResetUi () {
		
		MonsterFirst = string.Empty;
		MonsterSecond = string.Empty;

		Monster1stId = string.Empty;
		Monster2ndId = string.Empty;

		SelectedType = 1;

		// x = -205 places the frame over the first slot and -68 over the second, while y is kept.
		FrameSelect.localPosition = new Vector3 (-205, FrameSelect.localPosition.y);

		if (IsSingleMode) {
			IsBlockMonsterSecond = true;
		} else {
			IsBlockMonsterSecond = false;
		}
	}

	public void OnMonsterIconClick (int index) {
		
		// Clicking the already active slot does nothing. In single mode, clicking slot 2 does not
		// move the frame; instead it asks to switch to double mode, and OnAgreeSwitchToDouble does
		// the move.
		if (SelectedType != index) {
			if (index == 1) {
				FrameSelect.localPosition = new Vector3 (-205, FrameSelect.localPosition.y);

				SelectedType = index;
			} else {
				if (!IsSingleMode) {
					FrameSelect.localPosition = new Vector3 (-68, FrameSelect.localPosition.y);

					SelectedType = index;
				} else {
					SceneManager.Instance.ShowConfirmDialog (
						GameDefine.PASS_BONUS_CONFIRM_SWITCH_DOUBLE_TITLE,
						GameDefine.PASS_BONUS_CONFIRM_SWITCH_DOUBLE_MSG,
						OnAgreeSwitchToDouble);
				}
			}
		}
	}

	/// <summary>
	/// Runs when the switch dialog is accepted. It unblocks slot 2 and makes it active, so the next
	/// selection fills the second monster.
	/// </summary>
	public void OnAgreeSwitchToDouble (params object[] args) {
		IsSingleMode = false;
		IsBlockMonsterSecond = false;

		FrameSelect.localPosition = new Vector3 (-68, FrameSelect.localPosition.y);
		SelectedType = 2;

		ChangeHeaderName(GameDefine.PASS_BONUS_TITLE_DOUBLE);
	}

	public void OnClickConfirm () {

		// Single mode needs the first id, and double mode needs both. For example, in double mode
		// with only Monster1stId set, the missing-monster message is shown.
		if ((IsSingleMode && Monster1stId == string.Empty) || (!IsSingleMode && (Monster1stId == string.Empty || Monster2ndId == string.Empty))) {
			SceneManager.Instance.ShowMessageDialog (GameDefine.PASS_BONUS_NULL_MONSTER_TITLE, GameDefine.PASS_BONUS_NULL_MONSTER_MSG);
		} else {
			// The dialog receives the icons rather than the ids; OnAcceptBuy runs if the player
			// accepts.
			SceneManager.Instance.ShowCustomDialog (ContextEnum.DIALOG_CONFIRM_BUY_PASS_BONUS, DialogContext.CreateCallBacks (OnAcceptBuy), IsSingleMode, PassBonusPackage, MonsterFirst, MonsterSecond, isContinue);

			// The rest only builds and sends a POPUP_VIEW log with the package code, pass id, pass
			// type, title and chosen monster ids.
			List<object> listItems = new List<object> ();

			MasterPassBonus masterMon = PassBonusPackage;

			string itemType = "Monpass_Single";
			string diamondId = masterMon.DiamondPackageIosId;
			diamondId = PassBonusPackage.DiamondPackageAdrId;
			
			if (!IsSingleMode) {
				itemType = "Monpass_Double";
				diamondId = masterMon.DiamondPackageIosDoubleId;
				diamondId = PassBonusPackage.DiamondPackageAdrDoubleId;
			}

			Dictionary<string, System.Object> diamondItem = new Dictionary<string, object> ();
			AppData.MasterDiamondPackage package = CRUDFactory.GetCRUDByModel<AppData.MasterDiamondPackage>().FindById (diamondId);

			diamondItem.Add ("package_id", package.PackageCode);
			diamondItem.Add ("item_id", masterMon.Id);
			diamondItem.Add ("item_type", itemType);
			diamondItem.Add ("item_name", masterMon.Title);

			listItems.Add (diamondItem);

			var logEvent = new LANBETOLogBuilder ();

			logEvent.SetName ("POPUP_VIEW")
				.Append ("items", listItems)
				.Append ("popup_type", "MONPASS_CONFIRM")
				.Append ("monster_id_1", Monster1stId);

			if (!IsSingleMode) {
				logEvent.Append ("monster_id_2", Monster2ndId);
			}

			LANBETOLog.LogEvent (logEvent);
		}
	}

	/// <summary>
	/// Starts the purchase, then logs POPUP_CLICK with the same fields as the view log. The log is
	/// sent even when launchInAppPurchase does nothing because a purchase is in progress or
	/// pending.
	/// </summary>
	public void OnAcceptBuy (params object[] args) {
		this.launchInAppPurchase ();

		string diamondId = this.PassBonusPackage.DiamondPackageIosId;
		diamondId = this.PassBonusPackage.DiamondPackageAdrId;

		if (!IsSingleMode) {
			diamondId = this.PassBonusPackage.DiamondPackageIosDoubleId;
			diamondId = this.PassBonusPackage.DiamondPackageAdrDoubleId;
		}

		AppData.MasterDiamondPackage package = CRUDFactory.GetCRUDByModel<AppData.MasterDiamondPackage>().FindById(diamondId);

		var logEvent = new LANBETOLogBuilder ();

		logEvent.SetName ("POPUP_CLICK")
			.Append ("package_id", package.PackageCode)
			.Append ("item_id", PassBonusPackage.Id);

		if (IsSingleMode) {
			logEvent.Append ("item_type", "MonPass_Single");
		} else {
			logEvent.Append ("item_type", "MonPass_Double");
		}

		logEvent.Append ("item_name", PassBonusPackage.Title)
			.Append ("popup_type", "MONPASS_CONFIRM")
			.Append ("monster_id_1", Monster1stId);

		if (!IsSingleMode) {
			logEvent.Append ("monster_id_2", Monster2ndId);
		}

		LANBETOLog.LogEvent (logEvent);
	}

	/// <summary>
	/// Fills the active slot with the tapped monster's icon and id; tapping the monster already in
	/// that slot changes nothing. The other slot's id is not compared, so the same monster can fill
	/// both slots.
	/// </summary>
	public void OnSelectMonster (BindingContext data) {
		RecommendMonster item = data.DataInstance as RecommendMonster;

		if (item != null) {
			if (SelectedType == 1 && Monster1stId != item.CurMonster.Id) {
				MonsterFirst = item.Icon;
				Monster1stId = item.CurMonster.Id;
			} else if (SelectedType == 2 && Monster2ndId != item.CurMonster.Id) {
				MonsterSecond = item.Icon;
				Monster2ndId = item.CurMonster.Id;
			}
		}
	}

	public void OnMonsterDetailClick (BindingContext data) {
		RecommendMonster item = data.DataInstance as RecommendMonster;

		if (item != null) {
			SceneManager.Instance.ShowCustomDialog (ContextEnum.DIALOG_INFO_PASS_BONUS, null, item.CurMonster.Id, true);
		}
	}

	/// <summary>
	/// With no previous state, or when the previous state is SCENE_MYPAGE, this goes to the special
	/// shop with true; otherwise it returns to the previous state.
	/// </summary>
	public void OnClickButtonBack () {
		var scenestate = SceneManager.Instance.GetLastState ();

		if (scenestate == null) {			
			SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SPECIAL_SHOP, new object[] { true });
		} else {
			if (scenestate.ContextEnum == ContextEnum.SCENE_MYPAGE) {
				SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SPECIAL_SHOP, new object[] { true });
			} else {
				SceneManager.Instance.SwitchBackState (true);
			}
		}
	}

	private void launchInAppPurchase () {
		if (!SceneSelectMonsterMonPassViewModel.isInProgress) {
			// Uses the double package by default and the single one in single mode. The same
			// choice is repeated in InAppPurchaseSuccess and StartVerify, so each receipt is
			// matched against the package of the current mode.
			MasterDiamondPackage package = PassBonusPackage.DiamondPackageDouble;

			if (IsSingleMode) {
				package = PassBonusPackage.DiamondPackage;
			}

			// A pending purchase of this package shows a message and starts nothing, leaving
			// isInProgress unset.
			if (shopService.CheckIsPendingPackageType (DiamondPackageTypeEnum.PASS_BONUS, package.Id)) {
				SceneManager.Instance.ShowForceMessageDialog (GameDefine.BUY_DIAMOND_FORCE_TO_START_GAME, string.Empty);
			} else {
				SceneSelectMonsterMonPassViewModel.isInProgress = true;

				SceneManager.Instance.ShowLoading (true, true);
				// The chosen monsters, and the pass id keyed by diamond package id, are stored
				// before the store flow starts, so they exist before any result comes back.
				passBonusService.SetMonsterPassBonus (PassBonusPackage, Monster1stId, Monster2ndId);

				preferenceService.SetString (GameDefine.PASS_BONUS_PACKAGE_ID + package.Id, PassBonusPackage.Id);

				// Results come back by method name on this GameObject, which is how the private
				// handlers below get called.
				StartCoroutine(shopService.LaunchIAP(package,
					this.gameObject.name,
					"InAppPurchaseSuccess",
					"InAppPurchaseFailed"));
			}
		}
	}

	/// <summary>
	/// Registers the purchase for the current mode with the receipt data, then goes to
	/// SCENE_MYPAGE.
	/// </summary>
	public void OnBuyPassBonusSuccess(string transactionId, string transactionReceipt) {
		MonpassPackageChoice passType = IsSingleMode ? MonpassPackageChoice.SINGLE : MonpassPackageChoice.DOUBLE;

		this.passBonusService.BuyPassBonus(transactionId, transactionReceipt, passType, this.isContinue, true);

		SceneManager.Instance.SwitchState (ContextEnum.SCENE_MYPAGE);
	}

	private void InAppPurchaseSuccess(object result) {
		Logger.Log ("Unity receive receipt: " + result, "", "");

		if (this.PassBonusPackage.DiamondPackage == null) {
			Logger.Log ("InAppPurchaseSuccess _selectedPackage null", "", "");
			return;
		}

		UserDiamondReceipt receipt = this.shopService.SaveDiamondReceiptObj(result);

		MasterDiamondPackage package = PassBonusPackage.DiamondPackageDouble;

		if (IsSingleMode) {
			package = PassBonusPackage.DiamondPackage;
		}

		// A missing receipt, or one for a different package, ends the purchase without verifying
		// and clears the loading and the flag. A result that is already a UserDiamondReceipt is
		// treated as a resumed purchase.
		if (receipt != null && package.Id == receipt.DiamonPackageId) {
			base.StartCoroutine (this.StartVerify (receipt, result.GetType () == typeof(UserDiamondReceipt)));
		} else if (SceneSelectMonsterMonPassViewModel.isInProgress) {
			SceneManager.Instance.HideLoading ();
			SceneSelectMonsterMonPassViewModel.isInProgress = false;
		}
	}

	IEnumerator StartVerify (UserDiamondReceipt userDiamonReceipt, bool isResume) {
		// Cleared by each branch of the verify callback, and in the resume case only when the
		// dialog's OK runs. The loop below keeps loading and isInProgress set until then.
		bool waitVerify = true;
		SceneManager.Instance.ShowLoading (true, true);
		yield return StartCoroutine (this.shopService.VerifyPurchase (userDiamonReceipt, (status) => {
			if (status == VerifyStatus.VerifyDone) {
				BaseContext.Callback okCallback = (ps) => {
					MasterDiamondPackage package = PassBonusPackage.DiamondPackageDouble;

					if (IsSingleMode) {
						package = PassBonusPackage.DiamondPackage;
					}

					// The receipt is marked completed only when it matches the current mode's
					// package.
					if (package.Id == userDiamonReceipt.DiamonPackageId) {
						OnBuyPassBonusSuccess(userDiamonReceipt.Id, userDiamonReceipt.Receipt);
						userDiamonReceipt.Status = UserDiamondReceiptStatus.UserDiamondReceiptStatusCompleted;
						SF.Get<ShopService>().UpdateReceipt(userDiamonReceipt);
					}

					waitVerify = false;
				};

				if (isResume) {
					SceneManager.Instance.ShowForceMessageDialog (
						GameDefine.RETRY_VERIFY_RESUME, string.Empty,
						okCallback);
				} else {
					okCallback();
				}
			} else if (status == VerifyStatus.VerifyFail) {
				Logger.Log ("Verify Fail", "", "");
				SceneManager.Instance.ShowForceMessageDialog (
					GameDefine.SHOP_BUY_FAIL, string.Empty);
				waitVerify = false;
			} else {
				SceneManager.Instance.ShowForceMessageDialog (
					GameDefine.VERIFY_PENDING, string.Empty);
				waitVerify = false;
			}
		}));

		// Polls once per frame.
		while (waitVerify) {
			yield return null;
		}

		Logger.Log ("Retry Done", "", "");
		SceneManager.Instance.HideLoading ();
		SceneSelectMonsterMonPassViewModel.isInProgress = false;
	}

	private void InAppPurchaseFailed(string message) {
		SceneManager.Instance.HideLoading ();

		SceneSelectMonsterMonPassViewModel.isInProgress = false;
		SceneManager.Instance.ShowForceMessageDialog (
			GameDefine.BUY_DIAMOND_CANCELED_TITLE, GameDefine.BUY_DIAMOND_CANCELED + message);
	}

	/// <summary>
	/// Reads "pck" and "pl" from the JSON. If either is missing or the package code is unknown,
	/// nothing is logged.
	/// </summary>
	public void LogGA (string json) {
		if (!string.IsNullOrEmpty(json)) {
			Logger.LogMe ("on log GA monpass: " + json);

			Dictionary<string, object> dict = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;

			string packageCode = JsonParser.GetString(dict, "pck", string.Empty);
			string price = JsonParser.GetString(dict, "pl", string.Empty);

			if (!string.IsNullOrEmpty(packageCode) && !string.IsNullOrEmpty(price)) {
				AppData.MasterDiamondPackage package  = shopService.FindPackageByPackageCode(packageCode);

				if (package != null) {
					GoogleAnalyticBuyDiamond.LogGoogleAnalytic (package, price, "Monpass");
				}
			}
		}
	}

	#region AlphaFade

	private float _alPhaValue;

	public float AlPhaValue {
		get {
			return this._alPhaValue;
		}
		set {
			this._alPhaValue = value;
			NotifyProperty ("AlPhaValue", value);
		}
	}

	/// <summary>
	/// Fades AlPhaValue from 0 to 1 over 0.5 s, waits 0.8 s in total, fades back, waits again, then
	/// restarts itself by name, so the loop runs until AfterHide stops it.
	/// </summary>
	IEnumerator AlphaExpire () {
		LeanTween.value (this.gameObject, 0, 1f, 0.5f).setOnUpdate (UpdateValue);

		yield return new WaitForSeconds (0.8f);

		LeanTween.value (this.gameObject, 1, 0f, 0.5f).setOnUpdate (UpdateValue);

		yield return new WaitForSeconds (0.8f);
		StartCoroutine ("AlphaExpire");
	}

	void UpdateValue (float val) {
		AlPhaValue = val;
	}
	#endregion

}
