/*
 * Gift box screen. Showing or reloading runs InitGift, which drops invalid gifts through
 * GiftboxService and fills giftList one item per frame, reusing models cached by gift Id. Receive
 * buttons call the service and get the result directly, guarded by the _isClickGift latch. The
 * result dialogs call back into OnReceiveGiftOk, OnReceiveManyGiftOk or OnClickNotifyOk, which
 * remove received gifts from giftList and cacheList, refresh the count text and release the latch.
 * On hide, pause or quit the screen re-checks challenge gifts and may set a user preference flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using AppData;
using static CommonObj;
using System;

public class PresentViewModel : SceneContext
{
    /// <summary>
    /// Effect controls for diamond and gold gains; ShowDiamondSE moves both to the tapped button.
    /// </summary>
    public AttachPrefab curControl;
    public AttachPrefab goldControl;
    private GiftboxService giftBoxService = SF.Get<GiftboxService>();
    public ObservableCollection<GiftItemModel> giftList = new ObservableCollection<GiftItemModel>();
    public UnityEngine.UI.Scrollbar scrollBar;


    private RectTransform _curBtn;
    /// <summary>
    /// Busy latch set when a receive starts; every receive handler ignores taps while it is set. It
    /// is cleared by the error branches, the dialog callbacks and InitGift.
    /// </summary>
    private bool _isClickGift = false;

    private bool _isHaveChallengeGift = false;

    /// <summary>
    /// Models keyed by UserGift.Id. InitGift does not clear it, so models survive reloads, and its
    /// count feeds the count text after receiving.
    /// </summary>
    public Dictionary<string, GiftItemModel> cacheList = new Dictionary<string, GiftItemModel>();
    private string _currentGift;
    /// <summary>
    /// Kept so InitGift can stop a fill still in progress before clearing the list; otherwise the
    /// old routine would keep adding into the new list.
    /// </summary>
    private Coroutine _addGiftRoutine;

    /// <summary>
    /// While BlockReceiveAll is active, the gacha-ticket blocker is forced off; see
    /// CheckHaveOnlyGachaTicketReward.
    /// </summary>
    public GameObject BlockReceiveAll;
    public GameObject BlockReceiveAllGachaTicketReward;

    public override void BeforeShow()
    {
        base.BeforeShow ();
        _isHaveChallengeGift = SF.Get<GiftboxService>().IsHaveChallengeGift();
        InitGift ();
    }

    public override void OnReloadShow(params object[] args)
    {
        base.OnReloadShow(args);
        InitGift ();
    }

    public void InitGift()
	{
        if (_addGiftRoutine != null)
        {
            StopCoroutine(_addGiftRoutine);
        }
        // Resetting the latch here re-enables receiving whenever the screen is rebuilt.
        giftList.Clear();
        _isClickGift = false;
        giftBoxService.RemoveInvalidGift();
        List<UserGift> giftListTemp = giftBoxService.GetListGift();
        _addGiftRoutine = StartCoroutine(DelayAddGift(giftListTemp));
    }

    private IEnumerator DelayAddGift(List<UserGift> giftListTemp)
    {

        // The first notification uses the raw list's emptiness before any item is added; the one
        // at the end rereads IsEmptyGift from giftList.
        NotifyProperty("IsEmptyGift", giftListTemp == null || giftListTemp.Count == 0);
        // Counter text such as "12/" followed by the service limit, taken from the full list size,
        // including gifts past the limit that are never added.
        CurrentGift = giftListTemp.Count.ToString() + "/" + giftBoxService.LIMIT_GIFT_BOX;
        for (int i = 0; i < giftListTemp.Count; i++)
        {
            // One frame per entry, even for entries past LIMIT_GIFT_BOX that are skipped; three
            // gifts take three frames to appear.
            yield return null;
            if(i < giftBoxService.LIMIT_GIFT_BOX)
            {
                GiftItemModel model;
                // Reuses the cached model for a known Id, so the same gift keeps one model across
                // reloads.
                if (!cacheList.TryGetValue(giftListTemp[i].Id, out model))
                {
                    model = new GiftItemModel(giftListTemp[i]);
                    cacheList.Add(model.UserGift.Id, model);
                }
                giftList.Add(model);
            }            
        }
        NotifyProperty("IsEmptyGift", IsEmptyGift);
    }



	protected override FooterButtonType ActiveFooterButton
	{
		get {
			return FooterButtonType.HOME;
		}
	}
		
	public override void BeforeHide()
	{
		base.BeforeHide ();
		TweenMaterialManager.Instance.StopTweenByName(GameDefine.SKILL_ICON_EFFECT);
        CheckShowChallengeMissionDetail();
    }

    /// <summary>
    /// Reading this also updates the gacha-ticket blocker through CheckHaveOnlyGachaTicketReward,
    /// so each notification refreshes it.
    /// </summary>
    public bool IsEmptyGift
    {
        get {
            CheckHaveOnlyGachaTicketReward();
            return giftList.Count == 0;
        }
    }

    public string CurrentGift
    {
        set {
            _currentGift = value;
            NotifyProperty ("CurrentGift", value);
        }
        get { return _currentGift; }
    }

    protected override void OnApplicationQuit()
    {
        base.OnApplicationQuit();

        if (this.Status == ContextStatus.SHOW)
        {
            CheckShowChallengeMissionDetail();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Runs when the app pauses, and also on any call, including resume, while the screen is
        // shown.
        if (pauseStatus || this.Status == ContextStatus.SHOW)
        {
            CheckShowChallengeMissionDetail();
        }
    }

    private void CheckShowChallengeMissionDetail()
    {
        if (_isHaveChallengeGift)
        {
            // 非同期処理のため、チェック不可になる可能性があり、再チェックする
            _isHaveChallengeGift = SF.Get<GiftboxService>().IsHaveChallengeGift();
            // Once no challenge gift remains, the preference flag is set to true if it is not
            // already.
            if (!_isHaveChallengeGift)
            {
                bool ChallengeMissionDetailChecked = SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_SHOW_CHALLENGE_MISSION_DETAIL, false);
                if (!ChallengeMissionDetailChecked)
                {
                    SF.Get<UserPreferenceService>().SetBool(GameDefine.IS_SHOW_CHALLENGE_MISSION_DETAIL, true);
                }
            }
        }
    }

    public void OnClickReceiveGift(GiftItemModel giftItem)
    {
        // The network check comes before the latch, so a failed check leaves the latch untouched.
        if (!SceneManager.Instance.CheckNetworkOk())
        {
            return;
        }
        if (_isClickGift == false)
        {
            _isClickGift = true;
            UIIndicator.Show();

            // ReceiveGift returns its result directly, so the indicator only covers this call.
            BusinessResult resultGift = giftBoxService.ReceiveGift(giftItem.UserGift.Id );
            UIIndicator.Hide();
            if (resultGift.result == BusinessResult.SUCCESS)
            {
                // A gacha ticket gift with a play result goes to the gacha animation scene with
                // seven arguments: monsters, skill jewels, quantity, gacha Id, animation type,
                // master gacha and materials. BackFromGachaResult is set to this scene first.
                if (resultGift.playGachaResult != null && giftItem.UserGift != null && giftItem.UserGift.MasterTicketGacha != null && giftItem.UserGift.MasterTicketGacha.MasterGacha != null)
                {
                    CommonLogicManager.Instance.BackFromGachaResult = ContextEnum.SCENE_PRESENT;
                    // RARE_MONSTER_GACHA plays the monster animation; every other gacha type plays
                    // the skill animation.
                    if (giftItem.UserGift.MasterTicketGacha.MasterGacha.GachaType == GachaTypeEnum.RARE_MONSTER_GACHA)
                    {
                        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ANIMATION_GACHA, new object[]{ 
                            resultGift.playGachaResult.userMonsterLst, 
                            resultGift.playGachaResult.userSkillJewelLst,
                            giftItem.UserGift.MasterTicketGacha.Quantity,
                            giftItem.UserGift.MasterTicketGacha.MasterGacha.Id,
                            AniGachaType.MONSTER,
                            giftItem.UserGift.MasterTicketGacha.MasterGacha,
                            resultGift.playGachaResult.ListUserMaterialGacha()});
                    }
                    else
                    {
                        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ANIMATION_GACHA, new object[]{ 
                            resultGift.playGachaResult.userMonsterLst, 
                            resultGift.playGachaResult.userSkillJewelLst,
                            giftItem.UserGift.MasterTicketGacha.Quantity,
                            giftItem.UserGift.MasterTicketGacha.MasterGacha.Id,
                            AniGachaType.SKILL,
                            giftItem.UserGift.MasterTicketGacha.MasterGacha,
                            resultGift.playGachaResult.ListUserMaterialGacha()});
                    }
                }
                else
                {
                    // Other successes start the delayed effect and show a dialog whose callback
                    // receives the UserGift, so OnReceiveGiftOk can remove exactly that gift.
                    StartCoroutine(DelaysShowEffect(giftItem));
                    SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.GIFT_RECEIVE_SUCCESS, new Callback(OnReceiveGiftOk), giftItem.UserGift);
                }
            }
            else if (resultGift.errorCode == BusinessResult.ERROR_CODE_FULL_STAMINA)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.ERROR_STAMINA_FULL_TITLE, GameDefine.ERROR_STAMINA_FULL_CONTENT);
                _isClickGift = false;
            }
            else if (resultGift.errorCode == BusinessResult.ERROR_CODE_MONSTER_BOX_IS_FULL || resultGift.errorCode == BusinessResult.ERROR_CODE_JEWEL_BOX_IS_FULL)
            {
                // A full monster or jewel box keeps the latch set until the dialog's
                // OnClickNotifyOk clears it and refreshes the list.
                SceneManager.Instance.ShowMessageDialogBig(GameDefine.GIFT_RECEIVE_FULLBOX_TITLE, GameDefine.GIFT_RECEIVE_FULLBOX_MESSAGE, new Callback(OnClickNotifyOk));
            }
            else
            {
                _isClickGift = false;
            }
        }
    }

    private IEnumerator DelaysShowEffect(GiftItemModel giftItem)
    {
        // Waits 0.1 seconds, then plays the diamond or gold effect only when the gift is that type
        // with a positive amount.
        yield return new WaitForSeconds(0.1f);
        if (giftItem.UserGift.PresentType == RewardTypeEnum.DIAMOND && giftItem.UserGift.Diamond > 0)
        {
            curControl.CreateActive(true);
        }
        if (giftItem.UserGift.PresentType == RewardTypeEnum.GOLD && giftItem.UserGift.Gold > 0)
        {
            goldControl.CreateActive(true);
        }
    }

    public void OnReceiveGiftOk(params object[] param)
    {
        UserGift userGift = (UserGift)param[0];
        // Searches from the end and stops at the first Id match, removing that gift from both
        // giftList and cacheList.
        for (int i = giftList.Count - 1; i >= 0; i--)
        {
            if (giftList[i].UserGift.Id == userGift.Id)
            {
                giftList.Remove(giftList[i]);
                cacheList.Remove(userGift.Id);
                break;
            }
        }
        NotifyProperty("IsEmptyGift", IsEmptyGift);
        CurrentGift = cacheList.Count.ToString() + "/" + giftBoxService.LIMIT_GIFT_BOX;
        _isClickGift = false;
    }

    public void OnReceiveManyGiftOk(params object[] param)
    {
        List<UserGift> listCacheGiftReceived;

        // With a non-empty parameter, the received gifts come from the dialog. Otherwise, as after
        // OnClickNotifyOk or the stamina dialog, the ids come from the service's current list.
        if (param != null && param.Length > 0)
        {
            listCacheGiftReceived = (List<UserGift>)param[0];
        } else
        {
            listCacheGiftReceived = giftBoxService.GetListGift();
        }

        List<string> listCacheId = new List<string>();
        foreach (UserGift item in listCacheGiftReceived)
        {
            listCacheId.Add(item.Id);
        }

        // Matches are collected first and removed afterwards, so the index loop is not disturbed
        // by removal.
        List<GiftItemModel> listRemove = new List<GiftItemModel>();
        for (int i = 0; i < giftList.Count; i++)
        {
            if (listCacheId.Contains(giftList[i].UserGift.Id))
            {
                listRemove.Add(giftList[i]);
                cacheList.Remove(giftList[i].UserGift.Id);
            }
        }
        giftList.Remove (listRemove);
        scrollBar.value = 1;
        UIIndicator.Hide();
        Reload ();
        NotifyProperty("IsEmptyGift", IsEmptyGift);
        CurrentGift = cacheList.Count.ToString() + "/" + giftBoxService.LIMIT_GIFT_BOX;
        _isClickGift = false;
    }

    public void OnClickReceiveAllGift()
    {
        if (!SceneManager.Instance.CheckNetworkOk())
        {
            return;
        }
        if (_isClickGift == false)
        {
            _isClickGift = true;
            UIIndicator.Show ();
            GiftboxService.GiftResult resultGift = giftBoxService.ReceiveBlockGifts (true);
            UIIndicator.Hide ();
            if (resultGift.result == BusinessResult.SUCCESS)
            {
                if (resultGift.IsHaveDiamond)
                {
                    curControl.CreateActive(true);
                }
                if (resultGift.IsHaveGold)
                {
                    goldControl.CreateActive(true);
                }
                SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GIFT_RECEIVE_SUCCESS, new Callback(OnReceiveManyGiftOk), resultGift.ReceivedGifts);
            } 
            else 
            {
                // On failure the dialog is chosen in this order. Any remaining gift with nonzero
                // StaminaAdd gives the stamina-full message. No gift received gives the full-box
                // message. Exactly 200 received, or as many as giftList shows, counts as full
                // success. Anything else is a partial receive.
                bool haveStaminaAdd = false;
                List<UserGift> listUserGift = giftBoxService.GetListGift ();
                if (listUserGift.Count > 0) 
                {
                    for (int i = 0; i < listUserGift.Count; i++)
                    {
                        if (listUserGift [i].StaminaAdd != 0) 
                        {
                            haveStaminaAdd = true;
                            break;
                        }
                    }
                }

                if (haveStaminaAdd) 
                {
                    SceneManager.Instance.ShowMessageDialog (GameDefine.ERROR_STAMINA_FULL_TITLE, GameDefine.ERROR_STAMINA_FULL_CONTENT, new Callback (OnReceiveManyGiftOk));
                } 
                else if (resultGift.ReceivedGifts.Count == 0)
                {
                    SceneManager.Instance.ShowMessageDialogBig(GameDefine.GIFT_RECEIVE_FULLBOX_TITLE, GameDefine.GIFT_RECEIVE_FULLBOX_MESSAGE, new Callback(OnClickNotifyOk));
                    UIIndicator.Hide();
                }
                else if (resultGift.ReceivedGifts.Count == 200 || resultGift.ReceivedGifts.Count == giftList.Count)
                {
                    SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GIFT_RECEIVE_SUCCESS, new Callback(OnReceiveManyGiftOk), resultGift.ReceivedGifts);
                } 
                else 
                {
                    SceneManager.Instance.ShowMessageDialogBig(GameDefine.GIFT_RECEIVE_FULLBOX_APART_TITLE, GameDefine.GIFT_RECEIVE_FULLBOX_MESSAGE, new Callback(OnReceiveManyGiftOk), resultGift.ReceivedGifts);
                }
            }

        }
    }

    public void OnClickReceiveOtherGift()
    {
        if (!SceneManager.Instance.CheckNetworkOk())
        {
            return;
        }
        if (_isClickGift == false)
        {
            _isClickGift = true;
            UIIndicator.Show();
            GiftboxService.GiftResult resultGift = giftBoxService.ReceiveBlockGifts(false);
            UIIndicator.Hide();
            if (resultGift.result == BusinessResult.SUCCESS)
            {
                if (resultGift.IsHaveDiamond)
                {
                    curControl.CreateActive(true);
                }
                if (resultGift.IsHaveGold)
                {
                    goldControl.CreateActive(true);
                }
                SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GIFT_RECEIVE_OTHER_SUCCESS, new Callback(OnReceiveManyGiftOk), resultGift.ReceivedGifts);
            }
            else
            {
                // Even on failure the received gifts are passed on, so any that did arrive are
                // removed from the list.
                SceneManager.Instance.ShowMessageDialogBig(GameDefine.GIFT_RECEIVE_FULLBOX_TITLE, GameDefine.GIFT_RECEIVE_FULLBOX_MESSAGE, new Callback(OnReceiveManyGiftOk), resultGift.ReceivedGifts);
            }
        }
    }

    public void ShowDiamondSE (GameObject obj)
    {
        _curBtn = obj.GetComponent<RectTransform>();
        curControl.GetComponent<RectTransform>().position = _curBtn.position;
        goldControl.GetComponent<RectTransform>().position = _curBtn.position;
    }

    public void OnClickNotifyOk(params object[] param)
    {
        // Clears the latch and refreshes the list with no received-gift parameter, so
        // OnReceiveManyGiftOk falls back to the service's list.
        _isClickGift = false;
        OnReceiveManyGiftOk(null);
    }

    public void CheckHaveOnlyGachaTicketReward()
    {
        // BlockReceiveAll takes precedence: when it is active, the gacha-ticket blocker is always
        // hidden.
        if (BlockReceiveAll.activeSelf)
        {
            BlockReceiveAllGachaTicketReward.SetActive(false);
            return;
        }

        // The blocker is shown only when giftList is non-empty and every gift with a non-null
        // UserGift is a gacha ticket. Entries with a null UserGift are ignored, and an empty list
        // hides the blocker.
        bool isOnlyHaveGachaTicketReward = true;

        if (giftList != null && giftList.Count > 0)
        {
            for (int i = 0; i < giftList.Count; i++)
            {
                if (giftList[i].UserGift != null)
                {
                    if (giftList[i].UserGift.PresentType != RewardTypeEnum.GACHA_TICKET)
                    {
                        isOnlyHaveGachaTicketReward = false;
                        break;
                    }
                }
            }
        }
        else
        {
            isOnlyHaveGachaTicketReward = false;
        }

        BlockReceiveAllGachaTicketReward.SetActive(isOnlyHaveGachaTicketReward);
    }
}
