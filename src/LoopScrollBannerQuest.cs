/*
 * Runs the quest banner carousel. LoopScrollBannerQuest flattens master banners into BannerQuest
 * entries and feeds three ItemBannerQuest slots, left, center and right, as the carousel moves.
 * ItemBannerQuest loads each banner image, fades it in and opens the banner's quest dialog on tap.
 * A looping tween drives LocalXValue while banners are shown, and ClearCacheImage empties the
 * slots, stops the tween and drops cached images.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using AppData;

public class ItemBannerQuest : MonoBehaviour
{
    public Image Image;
    public string ImageId;
    public BannerQuest BannerQuest;

    public void UpdateData(BannerQuest bannerQuest)
    {
        BannerQuest = bannerQuest;
        
        if (BannerQuest != null)
        {
            if (!string.IsNullOrEmpty(bannerQuest.ImageId))
            {
                // Reloads only when the image id changed or no sprite is set, so rebinding the
                // same banner keeps the image already shown.
                if (ImageId != bannerQuest.ImageId || Image.sprite == null)
                {
                    ImageId = bannerQuest.ImageId;
                    // Stays hidden until LoadImage receives the sprite; a null sprite leaves it
                    // hidden.
                    Image.color = new Color(Image.color.r, Image.color.g, Image.color.b, 0);
                    TextureTipManager.Instance.LoadResourceToSprite(ImageId,LoadImage);
                }
            }
        }
        else
        {
            // A null banner hides the image but keeps the sprite. ImageId is cleared, so the same
            // banner loads again and becomes visible when it reappears.
            ImageId = null;
            Image.color = new Color(Image.color.r, Image.color.g, Image.color.b, 0);
        }
    }

    public void LoadImage(Sprite sprite)
    {
        if (sprite != null)
        {
            Image.sprite = sprite;
            StartCoroutine("WaiteAlphaImage");
        }
    }

    IEnumerator WaiteAlphaImage()
    {
        // The sprite is set first and shown at full alpha 0.15 seconds later.
        yield return new WaitForSeconds(0.15f);
        Image.color = new Color(Image.color.r, Image.color.g, Image.color.b, 1);
    }

    public void OnClickBanner()
    {
        if (BannerQuest != null)
        {
            // The page url joins the server base, the banner's page id and the shared web
            // parameters.
            string url = string.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, BannerQuest.PageId, SettingHelper.WebParam());

            // Clicks are counted and logged as COUNT_USER_CLICK only from the my page scene.
            if (SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_MYPAGE)
            {
                CountUserClickAction action = new CountUserClickAction(CountUserClickAction.ClickTargetTypeEnum.BANNER_QUEST,BannerQuest.BannerId);
                action.Write();

                var log = new GarveTec.LANBETOLogBuilder();
                log.SetName("COUNT_USER_CLICK")
                   .Append("click_target_type", action.ClickTargetType)
                   .Append("target_value", action.TargetValue)
                   .Append("raw_value", action.RawValue);
                GarveTec.LANBETOLog.LogEvent(log);
            }

            // The dialog receives the url and the battle type, and closing it calls
            // OnCheckCloseDialogBattle.
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_EVENT_TYPE, DialogContext.CreateCallBacks(OnCheckCloseDialogBattle), url, BannerQuest.BattleTypeEnum);
        }
    }

    void OnCheckCloseDialogBattle(params object[] arg)
    {
        // Only while the player is still on my page is ActiveModuleEnterBattle called with false.
        if (SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_MYPAGE)
        {
            MypageViewModel mypageViewModel = (MypageViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_MYPAGE); ;
            if (mypageViewModel != null)
            {
                mypageViewModel.ActiveModuleEnterBattle(false);
            }
        }
    }
}

public class LoopScrollBannerQuest : LoopScroll
{
    /// <summary>
    /// Guards the one-time lookup of the slot controls across repeated Init calls.
    /// </summary>
    bool init = false;
    public List<ItemBannerQuest> listItemBannerQuest = new List<ItemBannerQuest>();

    public List<BannerQuest> listBanner = new List<BannerQuest>();

    public void Init(List<AppData.MasterBanner> list)
    {
        // itemIndex is 1-based, so entry n of listBanner sits at index n - 1.
        itemIndex = 1;

        if (!init)
        {
            init = true;
            GetAllControl();
            GetListItemControl(ref listItemBannerQuest);
        }

        if (list != null && list.Count > 0)
        {
            // Each banner item becomes its own entry, carrying its parent banner's id, page and
            // battle type. For example, banners with 2 and 1 items give 3 entries, and banners
            // without items give none.
            listBanner = new List<BannerQuest>();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].MasterBannerItemList != null && list[i].MasterBannerItemList.Count > 0)
                {
                    for (int j = 0; j < list[i].MasterBannerItemList.Count; j++)
                    {
                        listBanner.Add(new BannerQuest(list[i].Id, list[i].MasterBannerItemList[j].ImageId, list[i].PageId, list[i].BattleType));
                    }
                }
            }
            
            // A single entry is shown as a lone item. An empty or null list is shown the same way
            // and leaves listBanner untouched.
            HaveOneItem(listBanner.Count == 1);
            UpdateIndex(listBanner.Count);
            ResetAutoMove();
            if(listBanner.Count > 0)
                StartCoroutine("LocalXExpire");
        }
        else
        {
            HaveOneItem(true);
        }
    }

    public override void ChangeLeftProcess()
    {
        base.ChangeLeftProcess();
        ChangeLeftItemControl(ref listItemBannerQuest);
        UpdateIndex(listBanner.Count);
    }

    public override void ChangeRightProcess()
    {
        base.ChangeRightProcess();
        ChangeRightItemControl(ref listItemBannerQuest);
        UpdateIndex(listBanner.Count);
    }


    public override void UpdateDataItem()
    {
        base.UpdateDataItem();
        if (listBanner != null && listBanner.Count > 0)
        {
            if (listBanner.Count > 1)
            {
                // The side slots are filled only when there are two or more entries; with one
                // entry, only the center slot is set.
                listItemBannerQuest[0].UpdateData(listBanner[itemLeftPos - 1]);
                listItemBannerQuest[2].UpdateData(listBanner[itemRightPos - 1]);

            }

            listItemBannerQuest[1].UpdateData(listBanner[itemIndex - 1]);
        }
    }

    public void ClearCacheImage()
    {
        if (listBanner != null && listBanner.Count > 0)
        {
            // Clearing the slots hides their images and resets their ids, so the next Init loads
            // them again.
            listItemBannerQuest[0].UpdateData(null);
            listItemBannerQuest[1].UpdateData(null);
            listItemBannerQuest[2].UpdateData(null);

            if (listBanner.Count > 0)
                StopCoroutine("LocalXExpire");
        }

        if (listBanner != null && listBanner.Count > 0)
        {
            for (int i = 0; i < listBanner.Count; i++)
            {
               
                // Frees the cached texture for each entry before the list is emptied.
                TextureTipManager.Instance.ClearCacheById(listBanner[i].ImageId);
            }
            listBanner.Clear();
        }
    }

    float _localXValue = 0;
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

    IEnumerator LocalXExpire()
    {
        // Pulses LocalXValue from 0 to 20 and back each second, restarting by name so that
        // StopCoroutine with that name ends it.
        LeanTween.value(gameObject, 0, 20, 0.5f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.5f);
        LeanTween.value(gameObject, 20, 0, 0.5f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("LocalXExpire");
    }

    void UpdateValue(float val)
    {
        LocalXValue = val;
    }
}

public class BannerQuest {
    public string BannerId;
    public string ImageId;
    public string PageId;
    public BattleTypeEnum BattleTypeEnum;

    public BannerQuest(string bannerId, string imageId, string pageId, BattleTypeEnum battleTypeEnum)
    {
        BannerId = bannerId;
        ImageId = imageId;
        PageId = pageId;
        BattleTypeEnum = battleTypeEnum;
    }
}
