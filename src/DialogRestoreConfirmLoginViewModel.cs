/*
 * Drives a dialog that signs the user in with Google before a restore. PassParams sets the message
 * and signs out any earlier session, and OnClickLoginGooglePlus shows the loading overlay and
 * starts sign-in with this GameObject. LoginGooglePlusSuccess and LoginGooglePlusFailed clear the
 * loading state and pass the outcome on through the custom callbacks: slot 0 is back, slot 1 is
 * failure, and slot 2 is success with the token and email.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using System.Collections;

[SerializeField]
public class DialogRestoreConfirmLoginViewModel : DialogContext
{
    private string _message;
    /// <summary>
    /// onLoading blocks repeated sign-in taps while one is running; while onCallApi is true,
    /// HideLoading leaves the overlay in place.
    /// </summary>
    private bool onLoading = false;
    private bool onCallApi;

    public DialogRestoreConfirmLoginViewModel()
    {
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

    public void OnApplicationPause(bool isPause)
    {
        if (!isPause)
        {
            // On resume this only logs; the loading flags and overlay are left as they are.
            Logger.Log("DialogRestoreConfirmLoginViewModel UnPause");

        }
    }

    public void OnClickBack()
    {
        CustomCallbacks[0]();
    }

    public void OnClickLoginGooglePlus()
    {
        UnityEngine.Debug.Log("name: " + gameObject.name);
        if (!onLoading)
        {
            SceneManager.Instance.ShowLoading(true);
            onLoading = true;
            // onCallApi is cleared so that a later HideLoading call can remove the overlay.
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
        // Signs out before sign-in is offered, and any exception from the helper is swallowed so
        // that opening the dialog still succeeds.
        try
        {
            GoogleSigninHelper.Instance.OnSignOut();
        }
        catch (Exception)
        {
            //Skips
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

    /// <summary>
    /// Waits timeAfter seconds and then calls HideLoading, so it has to be run as a coroutine.
    /// </summary>
    private IEnumerator HideLoadingAfterTimer(float timeAfter)
    {
        yield return new WaitForSeconds(timeAfter);
        HideLoading();
    }

    public void LoginGooglePlusFailed(string data)
    {
        Logger.Log("LoginGooglePlusFailed: " + data);
        onLoading = false;
        onCallApi = false;
        SceneManager.Instance.HideLoading();
        CustomCallbacks[1]();
    }

    public void LoginGooglePlusSuccess(string data)
    {
        Logger.Log("LoginGooglePlusSuccess");
        onLoading = false;
        onCallApi = false;
        // Expects data to be a JSON object with "token" and "email". Both must be non-empty to
        // count as success. Example: {"token":"abc","email":""} goes to the failure callback in
        // slot 1.
        Dictionary<string, object> json = MiniJSON.Json.Deserialize(data) as Dictionary<string, object>;
        string token = JsonParser.GetString(json, "token");
        string email = JsonParser.GetString(json, "email");
        Debug.LogWarning("email :" + email);

        if (token.Length > 0 && email.Length > 0)
        {
            CustomCallbacks[2](token, email);
        }
        else
        {
            CustomCallbacks[1]();
        }

        // The overlay is hidden after whichever callback ran.
        SceneManager.Instance.HideLoading();
    }
}
