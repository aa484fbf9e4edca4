/*
 * Keeps static, process-wide gift notification state for friend invitations. SetGift raises
 * HaveNewGift, stamps the stored UserInvitation with the reward id and the current time, and
 * appends a message to GifInfo. ClearNotification resets both the flag and the messages.
 */
using System.Collections.Generic;
using Foundation.Databinding;

public class InvitaionFriendService
{
    private static string infoInvite = string.Empty;

	public InvitaionFriendService()
	{
	}

    public static bool JustRegister { get; set; }
    public static bool HaveNewGift { get; internal set; }
    public static List<string> GifInfo { get; internal set; }

    static string GetGameRewardInfo(string gamerewardId)
    {
        return "Invite Friend\n You have some gift form game reward " + gamerewardId;
    }
    public static void SetGift(AppData.MasterGameReward gamereward)
    {
        HaveNewGift = true;
        var crud = CRUDFactory.GetCRUDByModel<AppData.UserInvitation>();
        // When no invitation record exists, the flag and message are still set below.
        AppData.UserInvitation invite = crud.FindOne();
        if (invite != null)
        {
            invite.ReceviceGiftDate = TimeHelper.CurrentTimeStamp();
            invite.GiftId = gamereward.GetId();
            crud.Update(invite);
        }
        // GifInfo starts null and is created on the first gift, so readers see null until SetGift
        // has run once.
        if (GifInfo == null)
        {
            GifInfo = new List<string>();
        }
        GifInfo.Add(GetGameRewardInfo(gamereward.GetId()));
    }

	public static void ClearNotification()
	{
        HaveNewGift = false;
	    if (GifInfo != null)
	    {
	        GifInfo.Clear();
	    }
    }
}
