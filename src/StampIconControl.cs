/*
 * Slot control for one stamp position. OnUserStampChange fetches the stamp at positionStamp from
 * StampService, and UpdateData sets IsHaveStamp and the icon id for binding.
 */
using Foundation.Databinding;
using UnityEngine;

public class StampIconControl : ModuleContext
{
    public int positionStamp;
    public Transform thisTranform;
    public AppData.UserStamp UserStamp;
    bool _isHaveStamp = false;
    public bool IsHaveStamp
    {
        get { return _isHaveStamp; }
        set { _isHaveStamp = value; NotifyProperty("IsHaveStamp", value); }
    }
    string _imageId;
    public string ImageId
    {
        get { return _imageId; }
        set { _imageId = value; NotifyProperty("ImageId", value); }
    }
    public void OnUserStampChange()
    {
        UpdateData(SF.Get<StampService>().GetStampByPosition(positionStamp));
    }
    public void UpdateData(AppData.UserStamp userStamp)
    {
        UserStamp = userStamp;
        if (UserStamp == null)
        {
            IsHaveStamp = false;
        }
        else
        {
            IsHaveStamp = true;
            // ImageId is set only when the icon changes, so an unchanged icon sends no property
            // notification.
            if (string.IsNullOrEmpty(ImageId) || !ImageId.Equals(UserStamp.MasterStamp.IconId))
            {
                ImageId = UserStamp.MasterStamp.IconId;
            }
        }
    }
}
