/*
 * Backs the gacha info panel with bindable properties, each setter raising NotifyProperty with its
 * own name. UpdateMasterGacha fills them from a gacha record: price texts get an inline sprite tag
 * prefix, the batch button appears only for quantities above one, and a discount rewrites the
 * price and badge. Free gachas instead start CheckGachaFree, repeated every 30 seconds, which
 * disables the single-buy button and shows a countdown until the next free pull. StopCheckFree, or
 * a later check or update on a non-free gacha, cancels that polling. OnClicGachaDetail opens the
 * gacha's detail page in a web view dialog.
 */
using System;
using UnityEngine;

public class GachaInfoViewModel : ModuleContext
{
    /// <summary>
    /// Rich-text sprite tags put in front of prices; friend gachas use the second tag for their own
    /// prices.
    /// </summary>
    private const string SPRITE_1 = "<sprite=1>";
    private const string SPRITE_9 = "<sprite=9>";

    private AppData.MasterGacha _masterGacha;
    private string _price;
    private string _batchPrice;
    private int _batchQuantity;
    private string _quantityGacha;
    private string _description;
    private bool _isViewButtonBatchGacha;
    private bool _isShowBadgeFree;
    private bool _isShowBadgeDiscount;
    private bool _isDeActiveButtonBuy1;
    private string _priceDiscount;
    private string _contentGachaFree;
    private bool _isGachaFree;

    public AppData.MasterGacha MasterGacha
    {
        get
        {
            return _masterGacha;
        }
        set
        {
            _masterGacha = value;
            NotifyProperty("MasterGacha", value);
        }
    }

    public string Price
    {
        get
        {
            return _price;
        }
        set
        {
            _price = value;
            NotifyProperty("Price", value);
        }
    }

    public string BatchPrice
    {
        get
        {
            return _batchPrice;
        }
        set
        {
            _batchPrice = value;
            NotifyProperty("BatchPrice", value);
        }
    }

    /// <summary>
    /// Setting the quantity also rebuilds QuantityGacha from the GameDefine format, so the two stay
    /// in step.
    /// </summary>
    public int BatchQuantity
    {
        get
        {
            return _batchQuantity;
        }
        set
        {
            _batchQuantity = value;
            QuantityGacha = string.Format(GameDefine.QUANTITY_GACHA, value);
            NotifyProperty("BatchQuantity", _batchQuantity);
        }
    }

    public string QuantityGacha
    {
        get
        {
            return _quantityGacha;
        }
        set
        {
            _quantityGacha = value;
            NotifyProperty("QuantityGacha", _quantityGacha);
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
            NotifyProperty("Description", value);
        }
    }

    public bool IsViewButtonBatchGacha
    {
        get
        {
            return _isViewButtonBatchGacha;
        }
        set
        {
            _isViewButtonBatchGacha = value;
            NotifyProperty("IsViewButtonBatchGacha", value);
        }
    }
    public bool IsShowBadgeFree
    {
        get
        {
            return _isShowBadgeFree;
        }
        set
        {
            _isShowBadgeFree = value;
            NotifyProperty("IsShowBadgeFree", value);
        }
    }
    public bool IsShowBadgeDiscount
    {
        get
        {
            return _isShowBadgeDiscount;
        }
        set
        {
            _isShowBadgeDiscount = value;
            NotifyProperty("IsShowBadgeDiscount", value);
        }
    }
    public bool IsDeActiveButtonBuy1
    {
        get
        {
            return _isDeActiveButtonBuy1;
        }
        set
        {
            _isDeActiveButtonBuy1 = value;
            NotifyProperty("IsDeActiveButtonBuy1", value);
        }
    }
    public string PriceDiscount
    {
        get
        {
            return _priceDiscount;
        }
        set
        {
            _priceDiscount = value;
            NotifyProperty("PriceDiscount", value);
        }
    }
    public string ContentGachaFree
    {
        get
        {
            return _contentGachaFree;
        }
        set
        {
            _contentGachaFree = value;
            NotifyProperty("ContentGachaFree", value);
        }
    }

    public bool IsGachaFree
    {
        get
        {
            return _isGachaFree;
        }
        set
        {
            _isGachaFree = value;
            NotifyProperty("IsGachaFree", value);
        }
    }

    /// <summary>
    /// The discount badge is cleared before the null check, so a null argument hides it and leaves
    /// everything else unchanged.
    /// </summary>
    public void UpdateMasterGacha(AppData.MasterGacha masterGacha)
    {
        IsShowBadgeDiscount = false;
        if (masterGacha == null) { return; }
        MasterGacha = masterGacha;

        Description = MasterGacha.Description;
        // Free gachas leave the price and discount fields as they were; CheckGachaFree runs
        // immediately and then every 30 s to keep the button and countdown current.
        if (MasterGacha.GachaType == GachaTypeEnum.FREE_GACHA)
        {
            IsGachaFree = true;
            IsViewButtonBatchGacha = false;

            InvokeRepeating("CheckGachaFree", 0f, 30f);
        }
        else
        {
            // Polling left from a previous free gacha is stopped, and its badge, button and
            // countdown are reset.
            CancelInvoke("CheckGachaFree");

            IsGachaFree = false;
            IsShowBadgeFree = false;
            IsDeActiveButtonBuy1 = false;
            ContentGachaFree = string.Empty;

            // Friend gachas take the batch size from element 2 of GetMinMaxTurn and multiply it
            // out, e.g. 10 × 200 gives a batch price of 2000; other types use the record's own
            // batch price and quantity.
            if (masterGacha.GachaType == GachaTypeEnum.FRIEND_GACHA)
            {
                Price = SPRITE_9 + masterGacha.Price.ToString();
                BatchQuantity = SF.Get<GachaService>().GetMinMaxTurn(MasterGacha.Id)[2];
                if (BatchQuantity > 1)
                {
                    IsViewButtonBatchGacha = true;
                    BatchPrice = SPRITE_9 + (BatchQuantity * masterGacha.Price);
                }
                else
                {
                    IsViewButtonBatchGacha = false;
                }
            }
            else
            {
                Price = SPRITE_1 + masterGacha.Price.ToString();
                if (masterGacha.BatchQuantity > 1)
                {
                    IsViewButtonBatchGacha = true;
                    BatchPrice = SPRITE_1 + masterGacha.BatchPrice.ToString();
                    BatchQuantity = masterGacha.BatchQuantity;
                }
                else
                {
                    IsViewButtonBatchGacha = false;
                }
            }

            // -1 means no discount. Otherwise Price shows the discounted value with the first
            // sprite tag, and PriceDiscount combines the day text, the regular price and the
            // discount, e.g. 300 and 150. Discount types other than the two handled leave the day
            // text empty.
            var discount = SF.Get<GachaService>().GetDiscountPrice(masterGacha.Id);
            if (discount != -1)
            {
                Price = SPRITE_1 + discount.ToString();
                string day = string.Empty;
                switch (masterGacha.DiscountType)
                {
                    case DiscountTypeEnum.FIRST_TIME_ONLY:
                        day = GameDefine.GACHA_DISCOUNT_ONE_TIME;
                        break;
                    case DiscountTypeEnum.DAILY:
                        // Daily discounts with a reset period over one day use the "now" text, all
                        // others the one-day text.
                        day = masterGacha.ResetDay > 1 ? GameDefine.GACHA_DISCOUNT_NOW : GameDefine.GACHA_DISCOUNT_ONE_DAY;
                        break;
                }
                PriceDiscount = string.Format(GameDefine.GACHA_DISCOUNT_PRICE, day, masterGacha.Price, discount);
                IsShowBadgeDiscount = true;
            }
            else
            {
                PriceDiscount = string.Empty;
                IsShowBadgeDiscount = false;
            }
        }
    }

    public void StopCheckFree()
    {
        CancelInvoke("CheckGachaFree");
    }

    private void CheckGachaFree()
    {
        if (MasterGacha.GachaType == GachaTypeEnum.FREE_GACHA)
        {
            IsDeActiveButtonBuy1 = !SF.Get<GachaService>().IsAvailableFreeGacha(MasterGacha.Id);
            // When no free pull is available, NextTimeFreeGacha's string is parsed as a TimeSpan
            // and shown as hours:minutes, e.g. 05:07:30 becomes 05:07. Days are dropped, so
            // 1.02:30:00 also shows 02:30. An empty string hides the badge.
            if (IsDeActiveButtonBuy1)
            {
                var free = SF.Get<GachaService>().NextTimeFreeGacha(MasterGacha.Id);
                if (!string.IsNullOrEmpty(free))
                {
                    IsShowBadgeFree = true;
                    TimeSpan interval = TimeSpan.Parse(free);
                    var str = string.Format("{0:00}:{1:00}", interval.Hours, interval.Minutes);
                    ContentGachaFree = string.Format(GameDefine.GACHA_FREE, str);
                }
                else
                {
                    IsShowBadgeFree = false;
                    ContentGachaFree = string.Empty;
                }
            }
            else
            {
                IsShowBadgeFree = false;
                ContentGachaFree = string.Empty;
            }
        }
        else
        {
            // The gacha is no longer free, so the polling stops itself and resets the free-state
            // fields.
            CancelInvoke("CheckGachaFree");

            IsShowBadgeFree = false;
            IsDeActiveButtonBuy1 = false;
            ContentGachaFree = string.Empty;
        }
    }

    /// <summary>
    /// Builds the page address from the server setting, the gacha's PageId and the web parameters,
    /// then passes both the address and the id to the web view dialog.
    /// </summary>
    public void OnClicGachaDetail()
    {
        if (MasterGacha != null && gameObject != null)
        {
            string id = MasterGacha.PageId;

            var url = string.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, id, SettingHelper.WebParam());

            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, DialogContext.CreateCallBacks(),
                HelpViewModel.WebStaticType.Gacha, url, id);
        }
    }
}
