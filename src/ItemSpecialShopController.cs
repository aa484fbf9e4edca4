using AppData;
using Foundation.Databinding.Model;

/// <summary>
/// One row of the special shop list: a shop entry (UserSpecialShop), or, for the pass entry, the
/// pass bonus package it sells and whether buying it is blocked (IsBlockUi). A controller made
/// with no entry is the list's first row, which holds the banner area.
/// </summary>
public class ItemSpecialShopController : ObservableObject
{
    private UserSpecialShop _userSpecialShop;
    private MasterPassBonus _passBonusPackage;
    private bool _isBlockUi;

    public ItemSpecialShopController()
    {
    }

    public ItemSpecialShopController(UserSpecialShop userSpecialShop)
    {
        UserSpecialShop = userSpecialShop;
    }

    public ItemSpecialShopController(UserSpecialShop userSpecialShop, MasterPassBonus passBonusPackage, bool isBlockUi)
    {
        UserSpecialShop = userSpecialShop;
        PassBonusPackage = passBonusPackage;
        IsBlockUi = isBlockUi;
    }

    public UserSpecialShop UserSpecialShop
    {
        get { return _userSpecialShop; }
        set
        {
            _userSpecialShop = value;
            NotifyProperty("UserSpecialShop", value);
        }
    }

    public MasterPassBonus PassBonusPackage
    {
        get { return _passBonusPackage; }
        set
        {
            _passBonusPackage = value;
            NotifyProperty("PassBonusPackage", value);
        }
    }

    public bool IsBlockUi
    {
        get { return _isBlockUi; }
        set
        {
            _isBlockUi = value;
            NotifyProperty("IsBlockUi", value);
        }
    }

}
