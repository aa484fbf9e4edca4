/*
 * Arena penalty dialog that either warns the player or shows a ban countdown, for the online or
 * offline arena according to the second argument. PassParams picks the alert type and lays out the
 * panel. For a warning, AfterShow records that it was shown. For a ban, it starts the penalty if
 * needed and runs a once-a-second coroutine that refreshes the remaining time and closes the
 * dialog at zero. AfterHide stops that coroutine.
 */
using UnityEngine;

public class DialogArenaPenaltyViewModel : DialogContext
{
    private string _contentText;

    public RectTransform ButtonOK;
    public RectTransform Content;
    public RectTransform ImageBG;
    AlertStatus AlertStatus;
    bool isArenaOffline = false;

    public string ContentText
    {
        get { return _contentText; }
        set { _contentText = value; NotifyProperty("ContentText", _contentText); }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Reset on each call, so a reused dialog opened without the second argument uses the
        // online arena service.
        isArenaOffline = false;

        if (args != null && args.Length >= 1)
        {
            AlertStatus = (AlertStatus)args [0];
            // Only the ALERT case sets the text here; for BANNED, the countdown coroutine fills
            // ContentText after the dialog is shown.
            if (AlertStatus == AlertStatus.ALERT)
            {
                ContentText = GameDefine.PENALTY_WARNING;
                ButtonOK.localPosition = new Vector3(0f, -112f, 0f);
                Content.localPosition = new Vector3(0f, 60f, 0f);
                ImageBG.sizeDelta = new Vector2(500f, 368f);
            }
            else if (AlertStatus == AlertStatus.BANNED)
            {
                ButtonOK.localPosition = new Vector3(0f, -105f, 0f);
                Content.localPosition = new Vector3(0f, 61.5f, 0f);
                ImageBG.sizeDelta = new Vector2(620f, 338f);
            }
            if (args.Length > 1)
            {
                isArenaOffline = (bool)args [1];
            }
        }
    }

    public override void AfterShow()
    {
        base.AfterShow();
        if (AlertStatus == AlertStatus.ALERT)
        {
            CommonLogicManager.Instance.IsShowWarningPenlty = true;
        }
        else if (AlertStatus == AlertStatus.BANNED)
        {
            long remainTime = 0;
            if (isArenaOffline)
            {
                remainTime = SF.Get<ArenaOfflineService>().RemainPenaltyTime();
            }
            else
            {
                remainTime = SF.Get<ArenaService>().RemainPenaltyTime();
            }
            // A remaining time of zero while the ban flag is not yet set means a new penalty: the
            // flag is set and the penalty is started before the countdown. In every other case the
            // countdown simply runs.
            if (remainTime == 0 && !CommonLogicManager.Instance.IsShowBannedPenlty)
            {
                CommonLogicManager.Instance.IsShowBannedPenlty = true;
                if (isArenaOffline)
                {
                    SF.Get<ArenaOfflineService>().StartPenalty();
                }
                else
                {
                    SF.Get<ArenaService>().StartPenalty();
                }
                StartCoroutine("CheckTimePenalty");
            }
            else
            {
                StartCoroutine("CheckTimePenalty");
            }
        }
    }

    System.Collections.IEnumerator CheckTimePenalty()
    {
        // The configured penalty length is read from the online arena service in both modes.
        string minuteCMS = SF.Get<ArenaService>().getArenaConfigWithOffline().PenaltyTime.ToString();
        long second = 0;
        if (isArenaOffline)
        {
            second = SF.Get<ArenaOfflineService>().RemainPenaltyTime();
        }
        else
        {
            second = SF.Get<ArenaService>().RemainPenaltyTime();
        }
        // At zero the dialog answers OK; the text is still formatted once more after this.
        if (second == 0)
        {
            OnClickOK();
            StopCoroutine("CheckTimePenalty");
        }
        string timeWaite;
        // Times of a minute or more are shown in whole minutes, so 125 seconds shows 2. Anything
        // shorter is shown in seconds.
        if (second / 60 > 0)
        {
            timeWaite = string.Format(GameDefine.PENALTY_MINUTE, second / 60);
        }
        else
        {
            timeWaite = string.Format(GameDefine.PENALTY_SECOND, second);
        }
        ContentText = string.Format(GameDefine.PENALTY_TIME, minuteCMS, timeWaite);
        yield return new WaitForSeconds(1f);
        // After each one-second wait the coroutine starts a new copy of itself by name, which
        // keeps the countdown going until AfterHide stops it.
        StartCoroutine("CheckTimePenalty");
    }

    public override void AfterHide()
    {
        base.AfterHide();
        this.StopCoroutine("CheckTimePenalty");
        ContentText = string.Empty;
    }

    public void OnClickOK()
    {
        DialogCallBack(0);
    }
}
