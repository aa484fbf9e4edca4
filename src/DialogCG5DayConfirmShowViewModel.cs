/*
 * Asks whether to open the 5-day campaign gacha dialogs. PassParams takes the monster campaign,
 * the skill campaign and an image. AfterShow stores the current JP date as a string. Yes opens
 * each campaign dialog not yet shown for its current day. No opens a close dialog whose callback
 * marks both campaigns as shown and closes this one.
 */
using UnityEngine;
using AppData;

public class DialogCG5DayConfirmShowViewModel : DialogContext {

    private string _image;
    public string Image {
        get {
            return _image;
        }
        set {
            _image = value;
            NotifyProperty("Image", value);
        }
    }

    UserGachaCampaign UserGachaCampaignMonster;
    UserGachaCampaign UserGachaCampaignSkill;

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Both campaigns are cleared first, so a call with any argument count other than three
        // leaves no campaign from an earlier show; Image keeps its old value.
        this.UserGachaCampaignMonster = null;
        this.UserGachaCampaignSkill = null;
		if(args != null && args.Length == 3)
        {
            this.UserGachaCampaignMonster = (UserGachaCampaign)args [0];
            this.UserGachaCampaignSkill = (UserGachaCampaign)args [1];
            this.Image = args[2].ToString();
		}
	}

    public override void AfterShow()
	{
        base.AfterShow();
        System.DateTime tomorrow = TimeHelper.GetJPTime();
        // Day, month and year are concatenated with no separators or padding.
        string date = tomorrow.Day.ToString() + tomorrow.Month.ToString() + tomorrow.Year.ToString();
        SF.Get<UserPreferenceService>().SetString(GameDefine.CAMPAIGN_PACKAGE_CONFIRM, date);
	}

    public void OnClickYes(){
        // A stored value equal to CurrentDay means the dialog was already shown that day; the
        // default -1 never matches a day. The monster dialog writes CurrentDay here itself when
        // the next state is the my page scene.
        if (this.UserGachaCampaignMonster != null && SF.Get<UserPreferenceService>().GetInt(GameDefine.CAMPAIGN_GACHA_MONSTER_VER2, -1) != UserGachaCampaignMonster.CurrentDay){
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CAMPAIGN_GACHA_5_DAY_MONSTER, null, GachaCampaignTypeEnum.GACHA_MONSTER_BATCH, this.UserGachaCampaignMonster);
        }

        if (this.UserGachaCampaignSkill != null && SF.Get<UserPreferenceService>().GetInt(GameDefine.CAMPAIGN_GACHA_SKILL_FREE, -1) != UserGachaCampaignSkill.CurrentDay)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CAMPAIGN_GACHA_5_DAY_SKILL_FREE, null, GachaCampaignTypeEnum.GACHA_SKILL_FREE, this.UserGachaCampaignSkill);
        }
        DialogCallBack(0);
    }

    public void OnClickNo(){
        SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_CG5DAY_CONFIRMSHOW_CLOSE, DialogContext.CreateCallBacks(OnClickCancel), null);
    }

    public void OnClickCancel(params object[] args)
	{
        // Storing 1 makes a later Yes skip any campaign whose CurrentDay is 1; other days still
        // open.
        SF.Get<UserPreferenceService>().SetInt(GameDefine.CAMPAIGN_GACHA_MONSTER_VER2, 1);
        SF.Get<UserPreferenceService>().SetInt(GameDefine.CAMPAIGN_GACHA_SKILL_FREE, 1);
        DialogCallBack(0);
	}
}
