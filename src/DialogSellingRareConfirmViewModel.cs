/*
 * View model for the confirmation dialog shown before selling the selected monsters. PassParams
 * resets all state, formats the price and medal texts, copies the monster list and picks an intro
 * text from the confirm type. For the ALL type, GetIntroText inspects the monsters and may narrow
 * curType. AfterShow then raises the flag that matches curType, clears the monster box scene's
 * isSellingDialogActive flag and enables the Yes button through isAfterShow. BeforeHide sets that
 * scene flag back to true.
 */
using System.Collections;
using System.Linq;
using Foundation.Databinding.Model;
using UnityEngine;

public class DialogSellingRareConfirmViewModel : DialogContext {
    public AttachPrefab receiveGold;
    private bool _isDialogActive;
    private bool _showBlinkText;
    private bool _isStrengthen;
    private bool _is4Star;
    private bool _isAllMode;
    /// <summary>
    /// Confirm type taken from args[3]. GetIntroText may narrow it, and AfterShow reads it to
    /// choose which highlight flag to raise.
    /// </summary>
    private TypeConfirm curType;
    private MonsterBoxViewModel mainController;
    /// <summary>
    /// Set to false by PassParams and to true only at the end of AfterShow. OnClickYesBtn does
    /// nothing while it is false.
    /// </summary>
    private bool isAfterShow = false;
    
    [SerializeField] private string _curPriceMonster = string.Empty;
    [SerializeField] private string _curMedalMonster = string.Empty;
    [SerializeField] private string _introText = string.Empty;
    /// <summary>
    /// Cleared when PassParams receives more than four arguments, which stops the gold animation
    /// from playing on Yes.
    /// </summary>
    private bool isSelling = true;
    public ObservableCollection<AppData.UserMonster> ListSelectedMonster = new ObservableCollection<AppData.UserMonster>();
    
    public bool IsDialogActive {
        get { return this._isDialogActive; }
        set {
            this._isDialogActive = value;
            NotifyProperty("IsDialogActive", value);
        }
    }

    public string CurPrice {
        get { return _curPriceMonster; }
        set {
            _curPriceMonster = value;
            NotifyProperty("CurPrice", value);
        }
    }

    public string CurMedal {
        get { return _curMedalMonster; }
        set {
            _curMedalMonster = value;
            NotifyProperty("CurMedal", value);
        }
    }

    public string IntroText {
        get { return _introText; }
        set {
            _introText = value;
            NotifyProperty("IntroText", value);
        }
    }

    public bool ShowBlinkText {
        get { return this._showBlinkText; }
        set {
            this._showBlinkText = value;
            NotifyProperty("ShowBlinkText", value);
        }
    }
    
    public bool IsStrengthen {
        get { return this._isStrengthen; }
        set {
            this._isStrengthen = value;
            NotifyProperty("IsStrengthen", value);
        }
    }
    
    public bool Is4Star {
        get { return this._is4Star; }
        set {
            this._is4Star = value;
            NotifyProperty("Is4Star", value);
        }
    }
    
    public bool IsAllMode {
        get { return this._isAllMode; }
        set {
            this._isAllMode = value;
            NotifyProperty("IsAllMode", value);
        }
    }

    public void OnClickYesBtn() {
        // Clicks that arrive before AfterShow has run are ignored, so no callback fires for a
        // dialog that is still opening.
        if (isAfterShow) {
            // The gold prefab plays only for a sale with a nonzero price. "0" is the exact text
            // PassParams stores for prices of zero or less.
            if (CurPrice != "0" && isSelling) {
                receiveGold.Enabled(0);
            }
            DialogCallBack((int) ButtonType.YES);
        }
    }

    public void OnClickNoBtn() {
        DialogCallBack((int) ButtonType.NO);
    }

    public override void AfterShow() {
        base.AfterShow();
        // Looks up the monster box scene context. A null result only skips the flag update.
        mainController =
            (MonsterBoxViewModel) SceneManager.Instance.GetRef(ContextEnum.SCENE_MONSTER_BOX, null, RefContextPositon.FORWARD);
        if (mainController != null) {
            mainController.isSellingDialogActive = false;
        }
        // Setting false and then true notifies both values, so a binding sees a change even if the
        // flag was already true.
        IsDialogActive = false;
        IsDialogActive = true;
        // NORMAL shows no blinking text. Every other type also raises exactly one of IsStrengthen,
        // Is4Star or IsAllMode, all of which PassParams cleared earlier.
        if (curType != TypeConfirm.NORMAL) {
            ShowBlinkText = true;
            if (curType == TypeConfirm.STRENGTHEN) {
                IsStrengthen = true;
            } else if (curType == TypeConfirm.RARITY) {
                Is4Star = true;
            } else if (curType == TypeConfirm.ALL) {
                IsAllMode = true;
            }
        }
        isAfterShow = true;
    }

    public override void BeforeHide() {
        base.BeforeHide();
        if (mainController != null) {
            mainController.isSellingDialogActive = true;
        }
    }

    public override void PassParams(params object[] args) {
        // Every field derived from the arguments is reset first, so values from an earlier showing
        // don't carry over.
        isAfterShow = false;
        ListSelectedMonster.Clear();
        isSelling = true;
        IsStrengthen = false;
        Is4Star = false;
        IsAllMode = false;
        ShowBlinkText = false;
        var price = long.Parse(args[0].ToString());
        var medal = long.Parse(args[1].ToString());
        // Prices from 1 to 9 are formatted the same way and then lose the first character of the
        // formatted text. Zero or negative prices become the literal "0".
        if (price > 9) {
            CurPrice = string.Format(GameDefine.SELLINGBOX_CONFIRM_PRICE, price);
        } else if (price > 0){
            CurPrice = string.Format(GameDefine.SELLINGBOX_CONFIRM_PRICE, price);
            CurPrice = CurPrice.Remove(0, 1);
        } else {
            CurPrice = "0";
        }
        CurMedal = string.Format(GameDefine.SELLINGBOX_CONFIRM_MEDAL, medal);

        // args[2] can be any IEnumerable. Each element is cast with as, so an element of another
        // type is added as null.
        var lstMonster = ((IEnumerable) args[2]).Cast<object>().ToList();
        foreach (var obj in lstMonster) {
            var curMonster = obj as AppData.UserMonster;
            ListSelectedMonster.Add(curMonster);
        }

        curType = (TypeConfirm) args[3];
        // Only NORMAL and ALL set IntroText here. Any other type leaves the previous text in
        // place.
        switch (curType) {
            case TypeConfirm.NORMAL:
                IntroText = GameDefine.SELLINGBOX_NORMAL_MONSTER;
                break;
            case TypeConfirm.ALL:
                IntroText = GetIntroText();
                break;
        }
        // A fifth argument of any value marks the dialog as not a sale.
        if (args.Length > 4) {
            isSelling = false;
        }
    }
    
    /// <summary>
    /// Returns the warning text for the selected monsters and sets curType to match. A monster
    /// counts as rare when Rarity is above 3 and Level is exactly 1, and as strengthened when Level
    /// is above 1. For example, a Rarity 5 Level 1 monster plus a Level 10 monster gives ALL, while
    /// the Level 10 monster alone gives STRENGTHEN. If neither kind is present, the method returns
    /// an empty string and leaves curType unchanged.
    /// </summary>
    public string GetIntroText()
    {
        var isHaveRare = false;
        var isHaveStrengthen = false;
        var strText = string.Empty;
        if (ListSelectedMonster != null)
        {
            foreach (var monster in ListSelectedMonster)
            {
                if (monster.Rarity > 3 && monster.Level == 1)
                {
                    isHaveRare = true;
                }

                if (monster.Level > 1)
                {
                    isHaveStrengthen = true;
                }
            }

            if (isHaveRare && isHaveStrengthen)
            {
                curType = TypeConfirm.ALL;
                strText = GameDefine.SELLINGBOX_CONFIRM_TEXT + GameDefine.SELLINGBOX_CONFIRM_RARE_STRENGTHEN_MONSTER;
            }
            else if (isHaveStrengthen)
            {
                curType = TypeConfirm.STRENGTHEN;
                strText = GameDefine.SELLINGBOX_CONFIRM_TEXT + GameDefine.SELLINGBOX_CONFIRM_STRENGTHEN_MONSTER;
            }
            else if (isHaveRare)
            {
                curType = TypeConfirm.RARITY;
                strText = GameDefine.SELLINGBOX_CONFIRM_TEXT + GameDefine.SELLINGBOX_CONFIRM_RARE_MONSTER;
            }
        }

        return strText;
    }
}
