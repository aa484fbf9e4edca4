/*
 * View model for one stamp in the stamp box. UpdateData copies the display values from a
 * StampIconBoxData and matches the highlight to the scene's current box selection. For a stamp
 * whose end date is after its start date, the expiry text is refreshed every 30 seconds. When that
 * text reaches zero minutes, the service is asked to check that stamp's expiry. The view model
 * also listens for stamp changes and rebuilds its data when the changed stamp is its own.
 */
using Foundation.Databinding;
using UnityEngine;

public class StampIconViewModel : ModuleContext
{
    string _imageId;
    public string ImageId
    {
        get { return _imageId; }
        set { _imageId = value; NotifyProperty("ImageId", value); }
    }
    bool _isInCurrentStamp = false;
    public bool IsInCurrentStamp
    {
        get { return _isInCurrentStamp; }
        set { _isInCurrentStamp = value; NotifyProperty("IsInCurrentStamp", value); }
    }
    string _inCurrentStampPosition;
    public string InCurrentStampPosition
    {
        get { return _inCurrentStampPosition; }
        set { _inCurrentStampPosition = value; NotifyProperty("InCurrentStampPosition", value); }
    }
    bool _isExpireTime = false;
    public bool IsExpireTime
    {
        get { return _isExpireTime; }
        set
        {
            _isExpireTime = value;
            // Setting true schedules UpdateExpireTime to run every 30 seconds, starting after 30
            // seconds; setting false cancels it.
            if (value)
            {
                InvokeRepeating("UpdateExpireTime", 30, 30);
            }
            else
            {
                CancelInvoke("UpdateExpireTime");
            }
            NotifyProperty("IsExpireTime", value);
        }
    }
    string _expireTime;
    public string ExpireTime
    {
        get { return _expireTime; }
        set { _expireTime = value; NotifyProperty("ExpireTime", value); }
    }

    bool _isSelect = false;
    public bool IsSelect
    {
        get { return _isSelect; }
        set { _isSelect = value; NotifyProperty("IsSelect", value); }
    }
    protected override void Awake()
    {
        base.Awake();
        RegisterListener<AppData.UserStamp>(OnUserStampChange);
    }
    void OnUserStampChange(AppData.UserStamp change)
    {
        // With no data yet, any changed stamp is taken; otherwise a change applies only when it
        // has the same stamp id.
        if (stampIconBoxData == null || stampIconBoxData.UserStamp.Id == change.Id)
        {
            UpdateData(new AppData.StampIconBoxData(change));
        }
    }

    public AppData.StampIconBoxData stampIconBoxData;
    public SceneEditStampViewModel SceneEditStampViewModel;
    public void UpdateData(AppData.StampIconBoxData stampIcon)
    {
        this.stampIconBoxData = stampIcon;
        ImageId = stampIcon.UserStamp.MasterStamp.IconId;
        IsInCurrentStamp = stampIcon.IsInCurrentStamp;
        InCurrentStampPosition = stampIcon.CurrrentPosition;
        IsExpireTime = stampIcon.IsExpireTime;
        ExpireTime = stampIcon.ExpireTime;
        // Needs SceneEditStampViewModel to be assigned. When this item's id matches the scene's
        // selected box data, the scene's reference is pointed at this instance, so the highlight
        // survives a rebuild of the list items.
        if (SceneEditStampViewModel.currentStampIconViewModel == null)
        {
            IsSelect = false;
        }
        else if (SceneEditStampViewModel.currentStampIconBoxData.Id == this.stampIconBoxData.Id)
        {
            SceneEditStampViewModel.currentStampIconViewModel = this;
            IsSelect = true;
        }
        else
        {
            IsSelect = false;
        }
    }
    private void UpdateExpireTime()
    {
        ExpireTime = stampIconBoxData.ExpireTime;
        // Reaching the zero-minute text stops the timer, and then the stamp's expiry is checked.
        if (ExpireTime.Equals(string.Format(GameDefine.STAMP_EDIT_TIME, 0, GameDefine.STAMP_MINUTES)))
        {
            CancelInvoke("UpdateExpireTime");
            SF.Get<StampService>().CheckExpiredStamp(stampIconBoxData.Id);
        }
    }

}
