/*
 * Drives the multi skill gacha tab. MultiSkillGachaInfo wraps one MasterGacha with its background
 * image, batch label and free-campaign check. On enable, the view model loads banner image ids
 * into a looping banner scroller. It rebuilds the bound gacha list when the service's list differs
 * from its cached copy, and a free skill campaign listener also triggers a rebuild. Tap handlers
 * check skill box capacity and diamonds before opening the purchase dialog with a price and a
 * count. ClearCacheBanner releases cached textures and empties both cached lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Foundation.Databinding;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using AppData;
using System.Linq;

namespace MultiSkillGacha
{
    public class MultiSkillGachaInfo
    {
        public MultiSkillGachaInfo(string imageId, MasterGacha masterGacha = null)
        {
            ImageId = imageId;
            MasterGacha = masterGacha;
            if (MasterGacha != null)
            {
                // The batch label is formatted only when BatchQuantity is positive; otherwise
                // BatchQuantity stays null.
                IsHaveBatch = MasterGacha.BatchQuantity > 0;
                BatchQuantity = string.Format(GameDefine.QUANTITY_MULTI_GACHA, MasterGacha.BatchQuantity);
            }
            else
            {
                IsHaveBatch = false;
            }
        }

        public string ImageId
        {
            get;
            set;
        }

        public MasterGacha MasterGacha
        {
            get;
            set;
        }

        public bool IsHaveBatch
        {
            get;
            set;
        }

        public string BatchQuantity
        {
            get;
            set;
        }

        /// <summary>
        /// Recomputed on every read through the campaign service. It is true only when the active
        /// free skill campaign's gacha has this entry's Id.
        /// </summary>
        public bool GetIsFree
        {
            get
            {
                bool result = false;
                UserGachaCampaign gachaSkillCampaign = SF.Get<GachaCampaignService>().GetActiveGachaCampaign(GachaCampaignTypeEnum.GACHA_SKILL_FREE, GachaShowTypeEnum.HOME);
                if (gachaSkillCampaign != null && gachaSkillCampaign.MasterGachaSkillFree() != null)
                {
                    result = gachaSkillCampaign.MasterGachaSkillFree().Id == MasterGacha.Id;
                }
                return result;
            }
        }
    }
}
public class MultiGachaSkillViewModel : ModuleContext
{
	private SceneGachaViewModel _sceneGachaViewModel;
	private LoopScrollViewBannerGacha _loopScrollViewBannerGacha;
    public ObservableCollection<MultiSkillGacha.MultiSkillGachaInfo> listGachaSkillNorman = new ObservableCollection<MultiSkillGacha.MultiSkillGachaInfo>();
    public GameObject ScrollBar;

    private UserInfo userInfo;

    /// <summary>
    /// Banner image ids and gacha entries are kept so OnEnable can skip rebuilds and
    /// ClearCacheBanner can release their textures.
    /// </summary>
    private List<string> listBannerGachaSkill = new List<string>();
    private List<MasterGacha> listMasterGachaMultiSkill = new List<MasterGacha>();

    public MultiGachaSkillViewModel ()
	{
	}

	public SceneGachaViewModel SceneGachaViewModel
	{
		get
		{
			// Looks up the scene object lazily and caches it; a null result is looked up again on
			// the next access.
			if (_sceneGachaViewModel == null)
			{
				_sceneGachaViewModel = FindObjectOfType<SceneGachaViewModel>();
			}
			return _sceneGachaViewModel;
		}
		set
		{
			_sceneGachaViewModel = value;
		}
	}

	public LoopScrollViewBannerGacha LoopScrollViewBannerGacha
	{
		get
		{
			if (_loopScrollViewBannerGacha == null)
			{
				_loopScrollViewBannerGacha = FindObjectOfType<LoopScrollViewBannerGacha>();
			}
			return _loopScrollViewBannerGacha;
		}
		set
		{
			_loopScrollViewBannerGacha = value;
		}
	}

    private void Start()
    {
        RegisterListener(new CRUDOnChange<UserGachaCampaign>(OnChangeUserGachaCampaign));
    }

    public void OnChangeUserGachaCampaign(UserGachaCampaign change)
    {
        // Reacts only while the object is active and only to free skill campaigns. Unlike
        // OnEnable, it rebuilds without comparing against the cached list.
        if (gameObject.activeSelf && change != null && change.MasterGachaCampaign != null && change.MasterGachaCampaign.GachaCampaignType == GachaCampaignTypeEnum.GACHA_SKILL_FREE)
        {
            listMasterGachaMultiSkill = SF.Get<GachaService>().GetMultiSkillGacha();
            if (listMasterGachaMultiSkill != null && listMasterGachaMultiSkill.Count > 0)
            {
                // The scrollbar shows only above five entries: 6 shows it and 5 hides it.
                ScrollBar.SetActive(listMasterGachaMultiSkill.Count > 5);
                StartCoroutine(InitGachaSkillList(listMasterGachaMultiSkill));
            }
        }
    }

	public override void OnEnable()
	{
		base.OnEnable();
        MultiSkillConfig multiSkillConfig = SF.Get<MasterAppSettingService>().GetConfig<MultiSkillConfig>();
        MasterBanner banner = SF.Get<BannerService>().FindById(multiSkillConfig.BannerId);
        // Banner ids are replaced only when the banner has items; otherwise the previous ids and
        // scroller contents remain.
        if (banner != null && banner.MasterBannerItemList != null && banner.MasterBannerItemList.Count > 0)
        {
            listBannerGachaSkill.Clear();
            for (int i = 0; i < banner.MasterBannerItemList.Count; i++)
            {
                listBannerGachaSkill.Add(banner.MasterBannerItemList[i].ImageId);
            }
            LoopScrollViewBannerGacha.Init(listBannerGachaSkill);
        }
        List<MasterGacha> newListMultiSkill = SF.Get<GachaService>().GetMultiSkillGacha();
        // SequenceEqual compares element by element. When the sequences match, the existing bound
        // items are kept and no coroutine starts.
        if (listMasterGachaMultiSkill == null || !listMasterGachaMultiSkill.SequenceEqual(newListMultiSkill))
        {
            listMasterGachaMultiSkill = newListMultiSkill;
            if (listMasterGachaMultiSkill != null && listMasterGachaMultiSkill.Count > 0)
            {
                ScrollBar.SetActive(listMasterGachaMultiSkill.Count > 5);
                StartCoroutine(InitGachaSkillList(listMasterGachaMultiSkill));
            }
        }
    }

    private IEnumerator InitGachaSkillList(List<MasterGacha> list) {
        // Clears the list, then adds one item per frame.
        listGachaSkillNorman.Clear();
        for (int i = 0; i < list.Count; i++) {
            var gachaSkillNorman = new MultiSkillGacha.MultiSkillGachaInfo(list[i].BackgroundImageId, list[i]);
            listGachaSkillNorman.Add(gachaSkillNorman);
            yield return null;
        }
    }

    public void OnClickGachaOne (BindingContext bindingContext) {
		// Taps are ignored while the gacha scene is switching gachas or when the bound data is not
		// a MasterGacha.
		if (SceneGachaViewModel != null && !SceneGachaViewModel.isClickChangeGacha && bindingContext != null) {
			MasterGacha masterGacha = bindingContext.DataInstance as MasterGacha;
			// CHECK SKILL BOX
			if (masterGacha == null || CheckFullBox()) {
				return;
			}
            UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
            UserGachaCampaign gachaSkillCampaign = SF.Get<GachaCampaignService>().GetActiveGachaCampaign(GachaCampaignTypeEnum.GACHA_SKILL_FREE, GachaShowTypeEnum.HOME);
            bool isCampaign = false;
            if (gachaSkillCampaign != null && gachaSkillCampaign.MasterGachaSkillFree() != null)
            {
                isCampaign = gachaSkillCampaign.MasterGachaSkillFree().Id == masterGacha.Id;
            }
            // With 50 diamonds and a price of 100, the not-enough dialog appears unless the free
            // campaign targets this gacha. In that case the purchase dialog opens even with 0
            // diamonds.
            if (userInfo.Diamond < masterGacha.Price && !isCampaign)
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHA_RARE_NOT_ENOUGH_DIAMOND);
            }
			else{
				// Dialog arguments are the gacha, its single price and a count of 1.
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHA_RARE, DialogContext.CreateCallBacks(new BaseContext.Callback(OnClickCancel)), masterGacha, masterGacha.Price, 1);
			}
		}
	}

	public void OnClickGachaBatch (BindingContext bindingContext) {
		if (SceneGachaViewModel != null &&  !SceneGachaViewModel.isClickChangeGacha && bindingContext != null) {
			MasterGacha masterGacha = bindingContext.DataInstance as MasterGacha;
            // CHECK SKILL BOX
            if (masterGacha == null || CheckFullBox()) {
				return;
			}
            UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
            // Batch pulls get no campaign exemption, and BatchPrice is checked for BatchQuantity
            // pulls.
            if (userInfo.Diamond < masterGacha.BatchPrice)
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHA_RARE_NOT_ENOUGH_DIAMOND);
            }
            else
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHA_RARE, DialogContext.CreateCallBacks(new BaseContext.Callback(OnClickCancel)), masterGacha, masterGacha.BatchPrice, masterGacha.BatchQuantity);
			}
		}
	}

	public void OnClickCancel(params object[] args)
	{

	}

	private bool CheckFullBox()
	{
		// Returns true after showing the full skill box dialog so callers stop before any diamond
		// check.
		if (SF.Get<UserInfoService>().isSkillBoxFullGachaRare())
		{
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_SKILL_BOX);
			return true;
		}
		return false;
	}

    public void ClearCacheBanner()
    {
        if (listBannerGachaSkill != null && listBannerGachaSkill.Count > 0)
        {
            for (int i = 0; i < listBannerGachaSkill.Count; i++)
            {
                // Releases each banner texture by its image id, then empties the list.
                TextureManager.Instance.ClearCacheById(listBannerGachaSkill[i]);
            }
            listBannerGachaSkill.Clear();
        }
        if (listMasterGachaMultiSkill != null && listMasterGachaMultiSkill.Count > 0)
        {
            for (int i = 0; i < listMasterGachaMultiSkill.Count; i++)
            {
                // Gacha background textures are released by BackgroundImageId before the cached
                // entry list is emptied.
                TextureManager.Instance.ClearCacheById(listMasterGachaMultiSkill[i].BackgroundImageId);
            }
            listMasterGachaMultiSkill.Clear();
        }
    }

    private void OnDisable()
    {
        // This getter may run FindObjectOfType here. It stops the banner's auto scroll while the
        // tab is disabled.
        if (this != null && LoopScrollViewBannerGacha != null)
        {
            LoopScrollViewBannerGacha.StopAutoMove();
        }
    }

    public void OnClickGachaSkillDetail() { }
}
