/*
 * Runs Google sign-in and then uploads a backup. PassParams sets the message and signs out any
 * earlier session, and OnClickLoginGooglePlus shows loading and starts sign-in.
 * LoginGooglePlusSuccess reads the token and email and calls BackupHelper.StartUploadBackup. On
 * success the upload callback opens the complete screen and completes backup missions; on error it
 * opens the fail screen. onLoading blocks repeated taps, onCallApi stops HideLoading from removing
 * the overlay while the upload runs, and both upload callbacks clear both flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UInput = UnityEngine.Input;
using UnityEngine;
using MiniJSON;

[SerializeField]
public class SceneMenuBackupDataConfirmLoginViewModel : SceneContext
{
    private string _message;
    private bool onLoading = false;
    /// <summary>
    /// Set true only from the start of the upload until either upload callback runs.
    /// </summary>
    private bool onCallApi;

    public SceneMenuBackupDataConfirmLoginViewModel()
    {
       
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MENU;
        }
    }

    public string Message
    {
        get
        {
            return _message;
        }
        set
        {
            _message = value;
            NotifyProperty("Message", value);
        }
    }

    public void OnClickBack()
    {
        // Back goes to the cancel screen with the cancel message instead of returning to the
        // previous scene.
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MENU_BACKUP_CANCEL, GameDefine.BACKUP_DATA_CANCEL);
    }

    public void OnApplicationPause(bool isPause)
    {
        if (!isPause)
        {
            // On resume, waits two seconds and then hides the loading overlay, unless an upload
            // has started in the meantime.
            StartCoroutine(HideLoadingAfterTimer(2f));
        }
    }

    public void HideLoading()
    {
        if (!onCallApi)
        {
            onLoading = false;
            SceneManager.Instance.HideLoading();
        }
    }

    private IEnumerator HideLoadingAfterTimer(float timeAfter)
    {
        yield return new WaitForSeconds(timeAfter);
        HideLoading();
    }

    public void OnClickLoginGooglePlus()
    {        
        if (!onLoading)
        {
            SceneManager.Instance.ShowLoading(true);
            onLoading = true;
            // Resetting onCallApi here lets the resume timer clear the overlay if no upload is
            // started.
            onCallApi = false;
            GoogleSigninHelper.Instance.OnSignIn(gameObject);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        if (args != null && args.Length > 0)
        {
            Message = (string)args[0];
        }
        // Sign-out errors are ignored so that the screen still opens.
        try
        {
            GoogleSigninHelper.Instance.OnSignOut();
        }
        catch (Exception)
        {
            //Skips
        }
    }

    public void LoginGooglePlusFailed(string data)
    {
        Logger.Log("LoginGooglePlusFailed :" + data);
        onLoading = false;
        onCallApi = false;
        SceneManager.Instance.HideLoading();
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MENU_BACKUP_FAIL, GameDefine.BACKUP_LOGIN_GOOGLE_FAIL);
    }

    public void LoginGooglePlusSuccess(string data)
    {
        Debug.LogWarning("LoginGooglePlusSuccess");
        // Expects a JSON object with non-empty "token" and "email". If either is empty, control
        // goes straight to the fail screen.
        Dictionary<string, object> json = Json.Deserialize(data) as Dictionary<string, object>;
        string token = JsonParser.GetString(json, "token");
        string email = JsonParser.GetString(json, "email");
        if (token.Length > 0 && email.Length > 0)
        {
            // Loading is shown and onCallApi set before the upload starts, so a resume during the
            // upload leaves the overlay in place.
            SceneManager.Instance.ShowLoading(true);
            onCallApi = true;
            BackupHelper.StartUploadBackup(token, email, (result) =>
            {
                UserInfoService userInfoService = SF.Get<UserInfoService>();
                // Assumes a user record exists. Its CustomerId and the signed-in email become the
                // complete screen's two parameters.
                AppData.UserInfo userInfo = userInfoService.FindOne();
                SceneManager.Instance.HideLoading();
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MENU_BACKUP_COMPLETE, userInfo.CustomerId, email);
                //Mission
                MissionService missionService = SF.Get<MissionService>();
                // Backup missions are completed after the switch to the complete screen.
                missionService.CompleteListMission(MissionConditionTypeEnum.BACKUP_DATA);
                onCallApi = false;
                onLoading = false;
            }, (errorCode) =>
            {
                SceneManager.Instance.HideLoading();
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MENU_BACKUP_FAIL, GameDefine.BACKUP_LOGIN_GOOGLE_FAIL);
                onCallApi = false;
                onLoading = false;
            }, this);
        }
        else
        {
            SceneManager.Instance.HideLoading();
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MENU_BACKUP_FAIL, GameDefine.BACKUP_LOGIN_GOOGLE_FAIL);
        }

    }
}
