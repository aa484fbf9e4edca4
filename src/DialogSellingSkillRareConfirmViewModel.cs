/*
 * View model for the confirmation dialog shown before selling skill jewels. PassParams formats the
 * price and medal texts, copies the selected jewels and uses the rare flag in args[3] to choose
 * the intro text and the blinking warning. The Yes and No buttons report their ButtonType through
 * DialogCallBack.
 */
using System.Collections;
using System.Linq;
using Foundation.Databinding.Model;
using UnityEngine;

public class DialogSellingSkillRareConfirmViewModel : DialogContext {
    public AttachPrefab receiveGold;
    private bool _showBlinkText;
    [SerializeField] private string _curPriceSkillJewel = string.Empty;
    [SerializeField] private string _curMedalSkillJewel = string.Empty;
    [SerializeField] private string _introText = string.Empty;
    public ObservableCollection<AppData.UserSkillJewel> ListSelectedSkillJewel = new ObservableCollection<AppData.UserSkillJewel>();

    public string CurPrice {
        get { return _curPriceSkillJewel; }
        set {
            _curPriceSkillJewel = value;
            NotifyProperty("CurPrice", value);
        }
    }

    public string CurMedal {
        get { return _curMedalSkillJewel; }
        set {
            _curMedalSkillJewel = value;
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

    public void OnClickYesBtn() {
        // The gold prefab plays for any price other than the literal "0", which is stored for zero
        // or negative prices. Unlike the monster dialog, this button has no show-state guard.
        if (CurPrice != "0") {
            receiveGold.Enabled(0);
        }
        DialogCallBack((int) ButtonType.YES);
    }

    public void OnClickNoBtn() {
        DialogCallBack((int) ButtonType.NO);
    }
    
    public override void PassParams(params object[] args) {
        ListSelectedSkillJewel.Clear();
        var price = long.Parse(args[0].ToString());
        var medal = long.Parse(args[1].ToString());
        // Prices from 1 to 9 drop the first character of the formatted text, and prices of 0 or
        // less become "0".
        if (price > 9) {
            CurPrice = string.Format(GameDefine.SELLINGBOX_CONFIRM_PRICE, price);
        } else if (price > 0){
            CurPrice = string.Format(GameDefine.SELLINGBOX_CONFIRM_PRICE, price);
            CurPrice = CurPrice.Remove(0, 1);
        } else {
            CurPrice = "0";
        }
        CurMedal = string.Format(GameDefine.SELLINGBOX_CONFIRM_MEDAL, medal);

        var lstSkillJewel = ((IEnumerable) args[2]).Cast<object>().ToList();
        foreach (var obj in lstSkillJewel) {
            var curSkillJewel = obj as AppData.UserSkillJewel;
            ListSelectedSkillJewel.Add(curSkillJewel);
        }
        
        // The check compares the argument's text. A bool false (text "False") gives the normal
        // text, and any other value, including the string "false", shows the rare warning with
        // blinking.
        if (args[3].ToString() == "False") {
            IntroText = GameDefine.SELLINGBOX_NORMAL_SKILL;
            ShowBlinkText = false;
        } else {
            IntroText = GameDefine.SELLINGBOX_CONFIRM_TEXT_SKILL + GameDefine.SELLINGBOX_CONFIRM_RARE_MONSTER;
            ShowBlinkText = true;
        }
    }
}
