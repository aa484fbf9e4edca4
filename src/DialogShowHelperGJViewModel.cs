/*
 * Shows offline notices for help received, good jobs and friend requests. BeforeLoad reads the
 * friend point count and the user's GoodJob total. PassParams takes the helped count, the new good
 * job count and the new friend request count. checkShowHelperGJ then turns each panel on or off
 * and formats its message.
 */
using UnityEngine;

public class DialogShowHelperGJViewModel : DialogContext {
    public GameObject HelperObject;
    public GameObject GoodJobObject;
    public GameObject FriendObject;
    
    private UserInfoService userInfoService = SF.Get<UserInfoService>();
    private UserPreferenceService userPreferenceService = SF.Get<UserPreferenceService>();
    private int HelpedCount;
    private int FriendPointCount;

    private int NumNewGoodJob;
    private int GoodJobCount;
    
    private string _goodJobMessage = string.Empty;
    private string _helperMessage = string.Empty;

    private int _newFriendRequest;

    public int NewFriendRequest {
        get { return _newFriendRequest; }
        set {
            _newFriendRequest = value; 
            NotifyProperty("NewFriendRequest", value);
        }
    }

    public string GoodJobMessage {
        get { return _goodJobMessage; }
        set {
            _goodJobMessage = value; 
            NotifyProperty("GoodJobMessage", value);
        }
    }

    public string HelperMessage {
        get { return _helperMessage; }
        set {
            _helperMessage = value; 
            NotifyProperty("HelperMessage", value);
        }
    }

    public override void BeforeLoad() {
        base.BeforeLoad();
        FriendPointCount = userPreferenceService.GetNumFriendPoint();
        GoodJobCount = userInfoService.FindOne().GoodJob;
    }
    
    public override void PassParams(params object[] args) {
        base.PassParams(args);
        // With null or empty args, the previous counts are kept and the panels are still
        // refreshed.
        if (args != null && args.Length > 0) {
            HelpedCount = (int) args[0];
            NumNewGoodJob = (int) args[1];

            NewFriendRequest = (int) args[2];
        }
        
        checkShowHelperGJ();
    }

    /// <summary>
    /// Each panel is shown only when its counts are positive. The good job panel needs both
    /// NumNewGoodJob and GoodJobCount above zero, so 3 new good jobs with a total of 0 stay hidden.
    /// </summary>
    private void checkShowHelperGJ() {
        if (HelpedCount <= 0) {
            HelperObject.SetActive(false);
        } else {
            HelperObject.SetActive(true);
            HelperMessage = string.Format(GameDefine.HELPER_OFFLINE_MESSAGE, HelpedCount, FriendPointCount);
        }

        if (NumNewGoodJob <= 0 || GoodJobCount <= 0) {
            GoodJobObject.SetActive(false);
        } else {
            GoodJobObject.SetActive(true);
            GoodJobMessage = string.Format(GameDefine.GOOD_JOB_OFFLINE_MESSAGE, NumNewGoodJob , GoodJobCount);
        }
        
        // The friend panel has no formatted message; the count reaches it only through the
        // NewFriendRequest property.
        if (NewFriendRequest <= 0) {
            FriendObject.SetActive(false);
        } else {
            FriendObject.SetActive(true);
        }
    }

    public void ClickBack() {
        DialogCallBack((int) ButtonType.YES);
    }
}
