/*
 * Drives the top panel's badges: gift and mission counts, reward and new-mission markers, a
 * collection-reward badge with a two-digit over-limit number, and a special-shop gacha banner with
 * a countdown. BeforeLoad subscribes to gift and mission changes, and their handlers recompute the
 * same counts BeforeShow computes on each show. BeforeShow reloads available missions only after a
 * mission change, then decides whether the gacha banner appears. BeforeHide stops the countdown.
 * Count setters clamp their values and set the matching visibility flag.
 */
using UnityEngine;
using Foundation.Databinding.Model;
using AppData;

[BasicViewAttribute]
public class TopPanelModule : ModuleContext
{
    private int numGift;
    private int numMission;

    private bool isShowBadgeNewMission;

    private bool isShowGift;

    private bool isShowMission;
    private bool isShowRewardMission;

    /// <summary>
    /// Services are fetched once, when the component instance is created.
    /// </summary>
    private GiftboxService giftBoxService = SF.Get<GiftboxService>();
    private MissionService missionService = SF.Get<MissionService> ();

    public Transform gachaNewbie;
    public GameObject gachaNewbieBanner;

    private BadgeCollectionReward _badgeCollectionReward;
    private int _overLimitBadgeCollectionFirstNumber;
    private int _overLimitBadgeCollectionSecondNumber;

    private MasterCollectionConfig collectionConfig = SF.Get<CollectionRewardService>().CollectionConfig;
    private bool _isShowGachaSpecialShop;
    private UserSpecialShop UserSpecialShop;
    private string _endTimeGachaSpecialShop = string.Empty;
    private string _imageGachaSpecialShop = string.Empty;
    /// <summary>
    /// True at start and after every mission change, so BeforeShow reloads available missions only
    /// on the first show and after a change; BeforeShow clears it afterwards.
    /// </summary>
    private bool isResetCacheMission = true;
    private bool isShowHandRewardMission = false;

    public bool IsShowGachaSpecialShop
    {
        get { return _isShowGachaSpecialShop; }
        set
        {
            _isShowGachaSpecialShop = value;
            NotifyProperty("IsShowGachaSpecialShop", value);
        }
    }

    public string EndTimeGachaSpecialShop
    {
        get { return _endTimeGachaSpecialShop; }
        set
        {
            _endTimeGachaSpecialShop = value;
            NotifyProperty("EndTimeGachaSpecialShop", value);
        }
    }

    public string ImageGachaSpecialShop
    {
        get { return _imageGachaSpecialShop; }
        set
        {
            _imageGachaSpecialShop = value;
            NotifyProperty("ImageGachaSpecialShop", value);
        }
    }
    public BadgeCollectionReward BadgeCollectionReward
    {
        get { return _badgeCollectionReward; }
        set
        {
            _badgeCollectionReward = value;
            NotifyProperty("BadgeCollectionReward", value);
        }
    }

    /// <summary>
    /// This property is write-only. It splits the value into its last two decimal digits: 47 gives
    /// 4 and 7, while 132 gives 3 and 2, because the hundreds are dropped. It then notifies the
    /// derived flag by name, since that getter has no setter of its own.
    /// </summary>
    public int OverLimitBadgeCollection
    {
        set
        {
            OverLimitBadgeCollectionSecondNumber = value % 10;
            OverLimitBadgeCollectionFirstNumber = (value % 100) / 10;

            NotifyProperty("ShowOverLimitBadgeCollectionFirstNumber",ShowOverLimitBadgeCollectionFirstNumber);
        }
    }

    public int OverLimitBadgeCollectionFirstNumber
    {
        get { return _overLimitBadgeCollectionFirstNumber; }
        set
        {
            _overLimitBadgeCollectionFirstNumber = value;
            NotifyProperty("OverLimitBadgeCollectionFirstNumber", value);
        }
    }

    public bool ShowOverLimitBadgeCollectionFirstNumber
    {
        // True only when the tens digit is positive, so a value of 7 shows just the ones digit.
        get { return _overLimitBadgeCollectionFirstNumber > 0; }
    }

    public int OverLimitBadgeCollectionSecondNumber
    {
        get { return _overLimitBadgeCollectionSecondNumber; }
        set
        {
            _overLimitBadgeCollectionSecondNumber = value;
            NotifyProperty("OverLimitBadgeCollectionSecondNumber", value);
        }
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();
        this.RegisterListener<UserGift>(OnUserGiftChange);
        this.RegisterListener<UserMission>(OnUserMissionChange);
    }

    private void OnUserGiftChange(UserGift gift)
    {
        giftBoxService.RemoveInvalidGift();
        NumGift = giftBoxService.GetListGift().Count;
    }

    private void OnUserMissionChange(UserMission mission)
    {
        // Marks the mission cache stale so the next BeforeShow reloads it. While missions are
        // locked, the count is 0 and only page 1 is checked for rewards; otherwise the count comes
        // from page 2 and rewards are checked on all pages.
        isResetCacheMission = true;
        if (missionService.IsLock)
        {
            NumMission = 0;
            IsShowRewardMission = missionService.IsHaveReward(PageType.PAGE_1);
        }
        else
        {
            NumMission = missionService.CountMission (PageType.PAGE_2);
            IsShowRewardMission = missionService.IsHaveReward(PageType.ALL);
        }
        // The reward marker takes precedence over the new-mission badge: when a reward is shown,
        // the badge is hidden.
        if (!IsShowRewardMission)
        {
            if (missionService.IsLock)
            {
                IsShowBadgeNewMission = missionService.IsHaveNew(PageType.PAGE_1);
            }
            else
            {
                IsShowBadgeNewMission = missionService.IsHaveNew(PageType.ALL);
            }
        }
        else
        {
            IsShowBadgeNewMission = false;
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();

        ResetScene();

        // The global:: prefix is needed because this class has a property with the same name as
        // the enum type.
        BadgeCollectionReward = SF.Get<CollectionRewardService>().ShowBadgeAtHome();

        if(BadgeCollectionReward == global::BadgeCollectionReward.OVER_LIMIT)
        {
            OverLimitBadgeCollection = SF.Get<CollectionRewardService>().GetHighestBadgeOverLimit();
        }

        if (isResetCacheMission)
        {
            missionService.GetAvailableMission(false, PageType.ALL);
        }
        isResetCacheMission = false;

        giftBoxService.RemoveInvalidGift();
        NumGift = giftBoxService.GetListGift().Count;
        if (missionService.IsLock)
        {
            NumMission = 0;
            IsShowRewardMission = missionService.IsHaveReward(PageType.PAGE_1);
        }
        else
        {
            NumMission = missionService.CountMission(PageType.PAGE_2);
            IsShowRewardMission = missionService.IsHaveReward(PageType.ALL);
        }
        if (!IsShowRewardMission)
        {
            if (missionService.IsLock)
            {
                IsShowBadgeNewMission = missionService.IsHaveNew(PageType.PAGE_1);
            }
            else
            {
                IsShowBadgeNewMission = missionService.IsHaveNew(PageType.ALL);
            }
        }
        else
        {
            IsShowBadgeNewMission = false;
        }
        CheckBannerGachaSpecialShop();
    }

    private void ResetScene()
    {
    }

    public int NumGift
    {
        get
        {
            return numGift;
        }

        set
        {
            numGift = value;
            // Clamped to 200, so a value of 350 is shown as 200. The visibility flag follows the
            // clamped count, so any positive count shows the gift badge.
            if (numGift > 200)
            {
                numGift = 200;
            }

            NotifyProperty("NumGift", numGift);
            if (NumGift > 0)
            {
                IsShowGift = true;
            }
            else
            {
                IsShowGift = false;
            }
        }
    }
    public int NumMission
    {
        get
        {
            return numMission;
        }

        set
        {
            numMission = value;
            // Mission counts are clamped to 99, and any positive count shows the mission badge.
            if (numMission > 99)
            {
                numMission = 99;
            }
            NotifyProperty("NumMission", numMission);
            if (numMission > 0)
            {
                IsShowMission = true;
            }
            else
            {
                IsShowMission = false;
            }
        }
    }

    public bool IsShowBadgeNewMission
    {
        get
        {
            return isShowBadgeNewMission;
        }

        set
        {
            isShowBadgeNewMission = value;
            NotifyProperty("IsShowBadgeNewMission", isShowBadgeNewMission);
        }
    }

    public bool IsShowGift
    {
        get
        {
            return isShowGift;
        }

        set
        {
            isShowGift = value;
            NotifyProperty("IsShowGift", isShowGift);
        }
    }
    public bool IsShowMission
    {
        get
        {
            return isShowMission;
        }

        set
        {
            isShowMission = value;
            NotifyProperty("IsShowMission", isShowMission);
        }
    }
    public bool IsShowRewardMission
    {
        get
        {
            return isShowRewardMission;
        }

        set
        {
            isShowRewardMission = value;
            NotifyProperty("IsShowRewardMission", isShowRewardMission);
            // Only turning the reward marker on recalculates the hand pointer; setting it to false
            // leaves IsShowHandRewardMission unchanged. The hand shows when the user's rank is at
            // or below the configured rank, or 20 when the config is missing. For example, rank 15
            // with no config shows it.
            if (isShowRewardMission)
            {
                UserInfoService userInfoService = SF.Get<UserInfoService>();
                MissionConfig missionConfig = SF.Get<MasterAppSettingService>().GetConfig<MissionConfig>();

                if (userInfoService != null)
                {
                    AppData.UserInfo userInfo = userInfoService.FindOne();
                    if (missionConfig != null && userInfo != null)
                    {
                        IsShowHandRewardMission = userInfo.Rank <= missionConfig.RankNotifyMissionReward;
                    }
                    else
                    {
                        if(userInfo != null)
                        {
                            IsShowHandRewardMission = userInfo.Rank <= 20;
                        }
                        else
                        {
                            IsShowHandRewardMission = false;
                        }
                    }
                }
                else
                {
                    IsShowHandRewardMission = false;
                }
            }

        }
    }
    public bool IsShowHandRewardMission
    {
        get
        {
            return isShowHandRewardMission;
        }

        set
        {
            isShowHandRewardMission = value;
            NotifyProperty("IsShowHandRewardMission", isShowHandRewardMission);
        }
    }

    public void OnClickBannerGachaSpecialShop()
    {
        // Checks for the shop again at click time. If it is gone, the banner is hidden and a
        // timeout message is shown instead of the dialog.
        UserSpecialShop = SF.Get<SpecialShopService>().GetSpecialGachaNewbie();
        if (UserSpecialShop != null)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHA_SPECIAL_SHOP);
        }
        else
        {
            IsShowGachaSpecialShop = false;
            SceneManager.Instance.ShowMessageDialog(GameDefine.TIME_OUT_SHOP);
        }
    }

    public void CheckBannerGachaSpecialShop()
    {
        // The banner is hidden first, so every early return below leaves it hidden: when a rental
        // exists, or when one-time shop "13" is active, has an activation date and still has time
        // left.
        IsShowGachaSpecialShop = false;
        //check rental
        if(SF.Get<RentalService>().GetUserRetalIsRental() != null)
        {
            return;
        }
        string masterOneTimeShopId = string.Empty;
        masterOneTimeShopId = "13";
        UserOneTimeShop shop = SF.Get<PopupShopService>().FindById(masterOneTimeShopId);
        if (shop != null && shop.IsActive && shop.ActivedDate != 0 && SF.Get<PopupShopService>().GetRemainTimePackage(shop.MasterOneTimeShop.ActiveTime, shop.ActivedDate) > 0)
        {
            return;
        }

        UserSpecialShop = SF.Get<SpecialShopService>().GetSpecialGachaNewbie();
        if (UserSpecialShop != null)
        {
            IsShowGachaSpecialShop = true;
            // Runs the countdown immediately and then every 30 seconds.
            InvokeRepeating("CheckEndTimeGachaSpecialShop", 0f, 30);
            AssetBundleManager.Instance.LoadPrefab(SF.Get<MasterAppSettingService>().GetConfig<CommonResource>().SpecialShopGachaBannerId, (resource) =>
            {
                // Replaces any banner created earlier, so only one instance stays under
                // gachaNewbie. A null resource leaves the existing banner in place.
                if(resource != null)
                {
                    if (gachaNewbieBanner != null)
                    {
                        Destroy(gachaNewbieBanner);
                    }
                    gachaNewbieBanner = Instantiate(resource);
                    gachaNewbieBanner.transform.SetParent(gachaNewbie, false);
                    // Because SetParent was called with false, the local position is set in the
                    // parent's space, 12 units below its origin.
                    gachaNewbieBanner.transform.localPosition = new Vector3(0, -12, 0);
                }
                
            }, null);
        }
        else
        {
            
            CancelInvoke("CheckEndTimeGachaSpecialShop");
        }
    }

    private void CheckEndTimeGachaSpecialShop()
    {
        if (UserSpecialShop != null)
        {
            long minutes = TimeHelper.RemainFullMinutesRental(UserSpecialShop.GetEndDate);
            // At zero minutes the banner is hidden and the countdown stops, but the text is still
            // updated once to show zero.
            if (minutes == 0)
            {
                IsShowGachaSpecialShop = false;
                CancelInvoke("CheckEndTimeGachaSpecialShop");
                minutes = 0;
            }
            
            // Above 60 minutes the time is shown in whole hours by integer division, so 150
            // minutes shows 2 hours. Values of 60 or fewer are shown in minutes.
            if (minutes > 60)
            {
                EndTimeGachaSpecialShop = string.Format(GameDefine.SCPECIAL_END_TIME, minutes/60, GameDefine.STAMP_HOUR);
            }
            else
            {
                EndTimeGachaSpecialShop = string.Format(GameDefine.SCPECIAL_END_TIME, minutes, GameDefine.STAMP_MINUTES);
            }
        }
    }

    public override void BeforeHide()
    {
        base.BeforeHide();

        // Stops the countdown while the panel is hidden; BeforeShow evaluates the banner again and
        // starts it anew.
        CancelInvoke("CheckEndTimeGachaSpecialShop");
    }
}
