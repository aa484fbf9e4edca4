/*
 * Opens the notification websocket on the main thread when it is not already open, first wiring
 * InfoWSService's callbacks and then connecting with the current token. Good-job events trigger a
 * user info fetch for the receiving user, rental releases are only logged, and an invalid-token
 * notice closes the connection.
 */
using UnityEngine;
using System.Collections.Generic;
using BriteLix;
using Com.Lanbeto.Noti5.Protobuf;

public class InfoWSResultService : IService
{
    private InfoWSService infoWSService;
    private UserInfoCommonService userInfoCommonService;

    /// <summary>
    /// Composite format string; Run fills {0} with HeaderHelper.Token.
    /// </summary>
    private string link = "ws://noti.example:6696/noti5/ws?tok={0}";

    public InfoWSResultService() : base()
    {
    }

    public void Init()
    {
        infoWSService = SF.Get<InfoWSService>();
        userInfoCommonService = SF.Get<UserInfoCommonService>();
    }

    /// <summary>
    /// Requires Init to have filled both service fields. Callbacks are assigned, not added, so each
    /// call replaces the earlier handlers before Connect, and a call while the socket is Open does
    /// nothing.
    /// </summary>
    public void Run()
    {
        ThreadUtil.ForceRunMainThread(() =>
        {
            if(!infoWSService.isConnect())
            {
                string token = HeaderHelper.Token;
                infoWSService.OnGoodJobWSCallBack = (InfoWSService.InfoWSResult obj) =>
                {
                    GoodJob good = obj.goodJobInfoWSResult;
                    if(good != null)
                    {
                        Logger.Log("[InfoWS] Good Job userId: " + good.ReceiveId);
                        List<string> listUserId = new List<string>();
                        listUserId.Add(good.ReceiveId);

                        userInfoCommonService.GetUserInfoCommonFromServer(listUserId, (UserInfoService.UserInfoResult x) =>
                        {
                        });
                    }
                };

                infoWSService.OnRentalReleaseWSCallBack = (InfoWSService.InfoWSResult obj) =>
                {
                    Logger.Log($"[InfoWS Rental Release] rentalId:{obj.rentalReleaseResult.RentalId}, releaseId: {obj.rentalReleaseResult.LeaseId}, userMonsterId: {obj.rentalReleaseResult.UserMonsterId}");
                };

                infoWSService.OnTokenInvalidCallBack = () =>
                {
                    infoWSService.CloseConnection();
                };

                infoWSService.Connect(string.Format(link, token));
            }
        });
    }
}
