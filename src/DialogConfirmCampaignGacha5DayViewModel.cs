/*
 * Confirms leaving the 5-day campaign dialog, showing the time left on the current campaign day.
 * The campaign and its type arrive through PassParams, which starts a refresh every 30 seconds.
 * AfterHide stops the refresh. Yes returns 0 to the callback and cancel returns 1.
 */
using UnityEngine;
using AppData;

public class DialogConfirmCampaignGacha5DayViewModel : DialogContext {

    private string _content;
    public string Content
    {
        get
        {
            return _content;
        }
        set
        {
            _content = value;
            NotifyProperty("Content", value);
        }
    }

    private bool _isGachaSkillFree;

    GachaCampaignTypeEnum gachaType;
    UserGachaCampaign UserGachaCampaign;

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        if (args != null && args.Length == 2)
        {
            this.UserGachaCampaign = (UserGachaCampaign)args[0];
            this.gachaType = (GachaCampaignTypeEnum)args[1];
            _isGachaSkillFree = gachaType == GachaCampaignTypeEnum.GACHA_SKILL_FREE;
            // The zero delay fills Content at once instead of after the first 30 seconds.
            InvokeRepeating("OnCheckEndTime", 0f, 30f);
        }
    }

    public override void AfterHide()
    {
        base.AfterHide();
        CancelInvoke("OnCheckEndTime");
        // With the campaign cleared, any remaining call to OnCheckEndTime returns without changing
        // Content.
        this.UserGachaCampaign = null;
    }

    public void OnClickYes()
    {
        DialogCallBack(0);
	}

	public void OnClickCancel()
	{
        DialogCallBack(1);
	}

    private void OnCheckEndTime()
	{
        if (UserGachaCampaign != null)
        {
            string timer = string.Empty;
            // ListTimeAvailable is indexed by CurrentDay itself, not CurrentDay - 1.
            long limitTimeGacha = TimeHelper.RemainFullMinutesRental(UserGachaCampaign.ListTimeAvailable[UserGachaCampaign.CurrentDay]);

            // Integer division truncates the hours: 125 minutes gives 2 hours, while exactly 60
            // stays as 60 minutes.
            if (limitTimeGacha > 60)
            {
                timer = string.Format(GameDefine.STAMP_EDIT_TIME, limitTimeGacha / 60, GameDefine.STAMP_HOUR);
            }
            else
            {
                timer = string.Format(GameDefine.STAMP_EDIT_TIME, limitTimeGacha, GameDefine.STAMP_MINUTES);
            }
            // The skill-free format is chosen by the flag set in PassParams; every other gacha
            // type uses the rare format.
            if (_isGachaSkillFree)
            {
                Content = string.Format(GameDefine.FormatSkillFree, timer);
            }
            else
            {
                Content = string.Format(GameDefine.FormatRare, timer);
            }

        }
    }
}
