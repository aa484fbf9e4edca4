/*
 * Drives the title screen. Awake hides the controls, and Start shows a first-game alert; after an
 * optional tutorial-resume prompt, the flow either shows the title with its buttons or goes
 * straight to login and the sync scene. The screen also toggles game-services sign-in, opens the
 * contact dialog, and runs a device-change restore as a chain of dialogs. Each dialog's callbacks
 * open the next one, ending in a backup download or a failure dialog that brings the title
 * controls back. onLoadingGooglePlus is shared state: while a sign-in toggle is running, the
 * contact, change-device and login entry points do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TitleContentHandle : MonoBehaviour
{
    private const string LOGIN_TEXT = "G+ログイン";

    private const string LOGOUT_TEXT = "G+ログアウト";

    public GameObject gameTitleContentGo;

    public TermsAndConditionsViewModel TermAndCondition;

    public AniGameTitle aniGameTitle;

    public GameObject btnGooglePlusGo;

    public GameObject btnChangeDevice;

    public GameObject btnContactUs;

    public GameObject footerGo;

    public GameObject loading;

    public GameObject userAlpha;

    public Text loginLabel;

    public Text UserIdLabel;

    public Text GameVersion;

    /// <summary>
    /// Set when a sign-in toggle starts. It is cleared by the init callback, or by OnLoginCallback
    /// after a login request.
    /// </summary>
    public bool onLoadingGooglePlus;

    public bool canShowDialogTnC = true;

    public GameObject background;

    public GameObject HitButton;

    private void Awake()
    {
        // Every interactive control starts hidden; ShowTitle or RestoreBG turns them back on.
        if (!gameTitleContentGo.activeSelf)
        {
            gameTitleContentGo.SetActive(true);
        }
        btnChangeDevice.SetActive(false);
        btnGooglePlusGo.SetActive(false);
        btnContactUs.SetActive(false);
        footerGo.SetActive(false);
        background.SetActive(false);
    }

    private void OnDestroy()
    {
    }

    private void Start()
    {
        OnInitContent();
        UILoading.Hide();
        Logger.Log("Adr " + UserDataManager.Instance.GetDeviceId());
        GameVersion.text = "Ver." + NativeHelper.GetAppVersion();
        string customerId = SF.Get<UserInfoService>().GetCustomerId();
        if (!string.IsNullOrEmpty(customerId))
        {
            string idText = "ID:" + customerId;
            // The alpha marker can only appear when a customer id exists.
            if (SF.Get<UserAccountService>().IsUserAlpha())
            {
                userAlpha.SetActive(true);
            }
            UserIdLabel.text = idText;
        }
        else
        {
            UserIdLabel.text = string.Empty;
        }
        NativeHelper.TurnOnAutoLockDevice();
        // Sets the label from the current sign-in state once at start.
        UpdateStatus(GooglePlayGamesManager.Instance.isAuthenticated());
        SoundManager._Instance.InitSetting();
    }

    private void EnableButton(bool isEnable)
    {
        // A missing Button component on any of the three objects is only logged, and the buttons
        // before it keep their new state.
        try
        {
            btnGooglePlusGo.GetComponent<Button>().interactable = isEnable;
            btnContactUs.GetComponent<Button>().interactable = isEnable;
            btnChangeDevice.GetComponent<Button>().interactable = isEnable;
        }
        catch (System.Exception ex)
        {
            Logger.Log("EnableButton: " + ex);
        }
    }

    public void OnClickGooglePlus()
    {
        if (!onLoadingGooglePlus)
        {
            onLoadingGooglePlus = true;
            // Buttons are disabled only when a sign-in is about to start; a sign-out leaves them
            // enabled.
            if (!GooglePlayGamesManager.Instance.isAuthenticated())
            {
                EnableButton(false);
            }
            // An already initialised manager goes straight to the callback; otherwise Init calls
            // the same callback when it finishes.
            if (GooglePlayGamesManager.Instance.IsInitial())
            {
                Logger.Log("OnInitCallback(true)");
                OnInitCallback(true);
            }
            else
            {
                Logger.Log("Call innit google");
                GooglePlayGamesManager.Instance.Init(OnInitCallback);
            }
            Logger.Log("OnClickGooglePlus: " + GooglePlayGamesManager.Instance.IsAlreadyLoginGoogle);
        }
    }

    private void OnInitCallback(bool success)
    {
        if (success)
        {
            // Sign-in is refused only when the device has no account and the API level is 18 or
            // lower. In that case a message is shown and the buttons are re-enabled.
            if (!(!AndroidInterface.Instance.IsExistAccount() && AndroidInterface.Instance.GetCurrentAPIVersion() <= 18))
            {
                // This acts as a toggle. If not signed in, it starts a login whose result arrives
                // in OnLoginCallback; if signed in, it logs out at once and updates the label.
                if (!GooglePlayGamesManager.Instance.isAuthenticated())
                {
                    Logger.Log("OnInitCallback login");
                    GooglePlayGamesManager.Instance.Login(OnLoginCallback);
                }
                else
                {
                    Logger.Log("OnInitCallback logout");
                    GooglePlayGamesManager.Instance.Logout();
                    UpdateStatus(login: false);
                    onLoadingGooglePlus = false;
                }
            }
            else
            {
                SceneManager.Instance.ShowForceMessageDialog(string.Empty, GameDefine.GOOGLE_PLAY_FEATURE_LOGIN_FAILED, delegate
                {
                }, new object[0]);
                onLoadingGooglePlus = false;
                EnableButton(true);
            }
        }
        else
        {
            Logger.Log("OnInitCallback false");
            onLoadingGooglePlus = false;
            EnableButton(true);
        }
    }

    private IEnumerator UpdateStatusLoginGoogleFailed()
    {
        // The sign-in state is read again after a 1.5 s delay rather than at the moment of resume.
        yield return new WaitForSeconds(1.5f);
        Logger.Log("is authen: " + GooglePlayGamesManager.Instance.isAuthenticated());
        UpdateStatus(GooglePlayGamesManager.Instance.isAuthenticated());
    }

    private void OnLoginCallback(bool success)
    {
        UpdateStatus(success);
        EnableButton(true);
        onLoadingGooglePlus = false;
    }

    private void UpdateStatus(bool login)
    {
        Logger.Log("UpdateStatus: " + login);
        // Unity's overloaded comparison treats a destroyed label as null, so a destroyed label is
        // skipped.
        if (!(loginLabel == null))
        {
            if (login)
            {
                loginLabel.text = "G+ログアウト";
            }
            else
            {
                loginLabel.text = "G+ログイン";
            }
        }
    }

    public void OnApplicationPause(bool b)
    {
        Logger.Log("on Resume: " + GooglePlayGamesManager.Instance.IsAlreadyLoginGoogle + " " + b + " " + AndroidInterface.Instance.IsExistAccount());
        // b is false when the app resumes. If no device account exists, a sign-out is forced;
        // otherwise the label is refreshed by the delayed check.
        if (!b)
        {
            if (!AndroidInterface.Instance.IsExistAccount())
            {
                GooglePlayGamesManager.Instance.Logout();
                UpdateStatus(login: false);
            }
            else
            {
                Logger.Log("is authen: " + GooglePlayGamesManager.Instance.isAuthenticated());
                StartCoroutine(UpdateStatusLoginGoogleFailed());
            }
        }
    }

    private void ShowAchievement()
    {
        GooglePlayGamesManager.Instance.ShowAchievementsUI();
    }

    public void OnClickContactUs()
    {
        if (!onLoadingGooglePlus)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONTACT_US, null, GameDefine.CONTACT_US.ToString());
        }
    }

    public void OnClickChangeDevice()
    {
        if (!onLoadingGooglePlus)
        {
            SceneManager.Instance.MaintenanceNeedShow = null;
            SceneManager.Instance.SkipShowSystemDialog = false;
            // Both the success and error callbacks go on only if the backup-data maintenance check
            // does not divert the scene. The error path also stops on the system-maintenance
            // status code.
            StartCoroutine(GetServerStatus(delegate
            {
                if (!SceneManager.Instance.CheckMaintenScene(MaintenanceData.MaintenanMap[MaintenanContextEnum.BACKUP_DATA][0]))
                {
                    StartChangeDevice();
                }
            }, delegate (int status)
            {
                if (status != GameDefine.SYSTEM_MAINTENANCE_STATUS_CODE && !SceneManager.Instance.CheckMaintenScene(MaintenanceData.MaintenanMap[MaintenanContextEnum.BACKUP_DATA][0]))
                {
                    StartChangeDevice();
                }
            }));
        }
    }

    public IEnumerator GetServerStatus(System.Action onDone, System.Action<int> onError)
    {
        // A session is fetched first when none is held. If it is still empty afterwards, neither
        // onDone nor onError is called.
        if (string.IsNullOrEmpty(HeaderHelper.SessionId))
        {
            yield return Loom.Current.StartCoroutine(SyncViewModel.GetSession());
        }
        if (!string.IsNullOrEmpty(HeaderHelper.SessionId))
        {
            APIGetServerTime apiGetTime = new APIGetServerTime();
            // wait ends on either callback, but only OnComplete sets done. The loop yields one
            // frame at a time until one of them fires.
            bool wait = true;
            bool done = false;
            apiGetTime.OnComplete = delegate
            {
                done = true;
                wait = false;
            };
            apiGetTime.OnErrorGUI = delegate (APIBase<string> apiRef, string s)
            {
                Logger.Log("Server's time Error: " + s);
                wait = false;
            };
            UIIndicator.Show();
            apiGetTime.Request();
            while (wait)
            {
                yield return null;
            }
            UIIndicator.Hide();
            if (done)
            {
                onDone();
            }
            else
            {
                // The request's status code goes to onError so that the caller can check for
                // maintenance.
                onError(apiGetTime.StatusCode);
            }
        }
    }
    public void StartChangeDevice()
    {
        ChangeBG();
        // The confirm dialog receives three callbacks in this order, and the chain continues in
        // OnCancelBackup, OnLoginGoogPlusFail or OnLoginGoogPlusDone.
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_RESTORE_CONFIRM_LOGIN, DialogContext.CreateCallBacks(OnCancelBackup, OnLoginGoogPlusFail, OnLoginGoogPlusDone), GameDefine.RESTORE_CONFIRM_LOGIN);
    }

    public void OnCancelBackup(params object[] args)
    {
        SceneManager.Instance.HideDialog(ContextEnum.DIALOG_RESTORE_CONFIRM_LOGIN);
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_RESTORE_CANCEL, DialogContext.CreateCallBacks(OnCloseBackup), GameDefine.RESTORE_CANCEL);
    }

    public void OnCloseBackup(params object[] args)
    {
        // When args[0] is present it is taken as the dialog to close. The title controls come back
        // after RestoreBG's delay in either case.
        if (args.Length > 0)
        {
            ContextEnum dialogType = (ContextEnum)args[0];
            SceneManager.Instance.HideDialog(dialogType);
        }
        StartCoroutine(RestoreBG());
    }

    public void OnLoginGoogPlusFail(params object[] args)
    {
        SceneManager.Instance.HideDialog(ContextEnum.DIALOG_RESTORE_CONFIRM_LOGIN);
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_RESTORE_FAIL, DialogContext.CreateCallBacks(OnCloseBackup), GameDefine.BACKUP_LOGIN_GOOGLE_FAIL);
    }

    public void OnLoginGoogPlusDone(params object[] args)
    {
        SceneManager.Instance.HideDialog(ContextEnum.DIALOG_RESTORE_CONFIRM_LOGIN);
        // The first argument from the confirm dialog is forwarded as the id input dialog's
        // parameter.
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INPUT_USER_ID, DialogContext.CreateCallBacks(OnInputNickNameDone), args[0]);
    }

    public void OnInputNickNameDone(params object[] args)
    {
        // Expects the customer id and token as the first two arguments; with fewer arguments
        // nothing happens.
        if (args.Length > 1)
        {
            string customerId = args[0] as string;
            string token = args[1] as string;
            // All spaces are removed from the entered id, so "123 456" becomes "123456".
            customerId = customerId.Replace(" ", string.Empty);
            SceneManager.Instance.ShowLoading();
            // On success the restore-confirm dialog receives the title, message, token and
            // customerId, and OnStartBackup later reads token at index 0 and customerId at index
            // 1. On failure the same dialog kind asks the player to try again, carrying the token.
            BackupHelper.ValidateBackup(customerId, token, delegate (string nickName, int rank)
            {
                SceneManager.Instance.HideLoading();
                SceneManager.Instance.HideDialog(ContextEnum.DIALOG_INPUT_USER_ID);
                string message = string.Format(GameDefine.RESTORE_CONFIRM_DOWNLOAD_MESSAGE, customerId, nickName, rank);
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_RESTORE_CONFIRM, DialogContext.CreateCallBacks(OnCancelSaveBackupFile, OnStartBackup), GameDefine.RESTORE_CONFIRM_DOWNLOAD_TITLE, message, token, customerId);
            }, delegate (int errorCode, string error)
            {
                SceneManager.Instance.HideLoading();
                SceneManager.Instance.HideDialog(ContextEnum.DIALOG_INPUT_USER_ID);
                string confirmMsg = GameDefine.RESTORE_CONFIRM_RELOGIN_MESSAGE;
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_RESTORE_CONFIRM, DialogContext.CreateCallBacks(OnReloginCancel, OnReloginAccept), GameDefine.RESTORE_CONFIRM_RELOGIN_TITLE, confirmMsg, token);
            });
        }
    }

    public void OnReloginCancel(params object[] args)
    {
        SceneManager.Instance.HideDialog(ContextEnum.DIALOG_RESTORE_CONFIRM);
        StartCoroutine(RestoreBG());
    }

    public void OnReloginAccept(params object[] args)
    {
        // The first argument reopens the id input dialog, in the same way OnLoginGoogPlusDone
        // does.
        string arg = (string)args[0];
        SceneManager.Instance.HideDialog(ContextEnum.DIALOG_RESTORE_CONFIRM);
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INPUT_USER_ID, DialogContext.CreateCallBacks(OnInputNickNameDone), arg);
    }

    public void OnCancelSaveBackupFile(params object[] args)
    {
        SceneManager.Instance.HideDialog(ContextEnum.DIALOG_RESTORE_CONFIRM);
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_RESTORE_FAIL, DialogContext.CreateCallBacks(OnCloseBackup), GameDefine.RESTORE_FAIL);
    }

    public void OnStartBackup(params object[] args)
    {
        if (args != null && args.Length >= 2)
        {
            // The order is token at index 0 and customerId at index 1, which is the reverse of
            // OnInputNickNameDone's input.
            string customerId = args[1] as string;
            string token = args[0] as string;
            SceneManager.Instance.ShowLoading();
            // The steps run in order: verify, then apply the login response, then download the
            // backup. The registration and terms flags are set, and the sync scene is reached
            // through the complete dialog, only after the download succeeds.
            StartCoroutine(BackupHelper.VerifyRestored(token, customerId, delegate (Dictionary<string, object> result)
            {
                SyncViewModel.DidLoginWithResponse(result);
                BackupHelper.StartDownloadBackup(customerId, token, delegate
                {
                    SyncViewModel.IsForceCheckFreeSpace = true;
                    SF.Get<UserPreferenceService>().DeleteKey("DOWNLOAD_STEP");
                    btnChangeDevice.SetActive(false);
                    AniGameTitle.IsRegisted = true;
                    AniGameTitle.IsTermAccepted = true;
                    SceneManager.Instance.HideLoading();
                    SceneManager.Instance.HideDialog(ContextEnum.DIALOG_RESTORE_CONFIRM);
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_RESTORE_COMPLETE, DialogContext.CreateCallBacks(delegate
                    {
                        SceneManager.Instance.SwitchRealScene(RealSceneDefine.SYNC);
                    }));
                }, delegate (string error)
                {
                    // A failed download resets the change-device storage before the fail dialog is
                    // shown.
                    StorageManager.ResetChangeDevice();
                    SceneManager.Instance.HideLoading();
                    ShowRestoreFail(ContextEnum.DIALOG_RESTORE_CONFIRM);
                });
            }, delegate (int errorCode, string error)
            {
                SceneManager.Instance.HideLoading();
                string message = null;
                // Error code 5004 shows the server's message, or the default text when that
                // message is empty, in a forced message dialog instead of the restore-fail dialog.
                if (errorCode == 5004)
                {
                    message = ((!string.IsNullOrEmpty(error)) ? error : GameDefine.LIMIT_CHANGED_DEVICE);
                    SceneManager.Instance.ShowForceMessageDialog(string.Empty, message, null);
                }
                else
                {
                    ShowRestoreFail(ContextEnum.DIALOG_RESTORE_CONFIRM);
                }
            }));
        }
    }

    private void ShowRestoreFail(ContextEnum currentDialog, string message = null)
    {
        SceneManager.Instance.HideDialog(currentDialog);
        // A null message falls back to the generic restore-failure text.
        if (message == null)
        {
            message = GameDefine.RESTORE_FAIL;
        }
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_RESTORE_FAIL, DialogContext.CreateCallBacks(OnCloseBackup), message);
    }

    public void ShowLoading()
    {
        loading.SetActive(true);
    }

    public void StopLoading()
    {
        loading.SetActive(false);
    }

    public void OnShowTermAndCondition()
    {
        TermAndCondition.Show();
    }

    private void OnInitContent()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FIRST_GAME_ALERT, DialogContext.CreateCallBacks(OnTapedAlertPopup));
    }

    private IEnumerator Login()
    {
        SceneManager.Instance.ShowLoading(false);
        // A session is requested only when none is held. Register, login, the tutorial log point
        // and the database check then run only when a session exists.
        if (string.IsNullOrEmpty(HeaderHelper.SessionId))
        {
            yield return Loom.Current.StartCoroutine(SyncViewModel.GetSession());
        }
        SceneManager.Instance.ShowLoading(false);
        if (!string.IsNullOrEmpty(HeaderHelper.SessionId))
        {
            try
            {
                string userCode = SF.Get<UserAccountService>().GetUserCode();
                // The sync-record count is logged as an analytics event labelled NONE or DATA, so
                // 3 records give DATA with the value 3. Any exception here is only logged, and
                // login continues.
                if (!string.IsNullOrEmpty(userCode))
                {
                    CRUD<AppData.DataSync> dataSyncCrud = CRUDFactory.GetCRUDByModel<AppData.DataSync>();
                    int syncCount = dataSyncCrud.Count();
                    string syncLabel = "NONE";
                    if (syncCount > 0)
                    {
                        syncLabel = "DATA";
                    }
                    GoogleAnalyticHelper.getInstance().LogEvent("SYNC_COUNT", "TITLE_SCENE", syncLabel, syncCount);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex);
            }
            Logger.SyncDebug("Register");
            yield return Loom.Current.StartCoroutine(SyncViewModel.RegisterCoroutine());
            Logger.SyncDebug("Login");
            yield return Loom.Current.StartCoroutine(SyncViewModel.Login());
            if (TutorialManager.Instance != null)
            {
                TutorialManager.Instance.ActionLogPoint(TutorialAction.TutorialLogPoint.TUTORIAL_TITLE);
            }
            SecurityVerifyService.VerifyDatabase();
        }
        SceneManager.Instance.HideLoading();
        string userCode2 = SF.Get<UserAccountService>().GetUserCode();
        string token = HeaderHelper.Token;
        aniGameTitle.isCanTap = true;
        // If the user code, token or session is missing, the player stays on the title; when all
        // three are present, the scene switches to sync.
        if (string.IsNullOrEmpty(userCode2) || string.IsNullOrEmpty(token) || string.IsNullOrEmpty(HeaderHelper.SessionId))
        {
            ShowTitle();
        }
        else
        {
            AppsFlyerTracking.AppsFlyerSetCustomerUserId(userCode2);
            SceneManager.Instance.SwitchRealScene(RealSceneDefine.SYNC);
        }
    }

    public void OnSwitchSynch()
    {
        SceneManager.Instance.MaintenanceNeedShow = null;
        SceneManager.Instance.SkipShowSystemDialog = false;
        // Unity's null check on this stops a destroyed component from starting the coroutine.
        if (this != null && !onLoadingGooglePlus)
        {
            StartCoroutine(Login());
        }
    }

    public void OnConfirmTnc(params object[] args)
    {
        // args[0] must be a boxed bool. Declining only lets the title be tapped again.
        bool isAccepted = (bool)args[0];
        if (isAccepted)
        {
            AniGameTitle.IsTermAccepted = true;
            OnSwitchSynch();
        }
        else
        {
            aniGameTitle.isCanTap = true;
        }
    }

    private void OnTapedAlertPopup(params object[] args)
    {
        // A resumable tutorial asks the player first. Yes keeps the progress, except at WAVE_2,
        // where the tutorial data is reset and WAVE_2 is marked again. No resets the tutorial and
        // user data, and every branch ends in StartAnim.
        if (TutorialService.HasResumeTutorial())
        {
            ConfirmResume(delegate
            {
                if (TutorialService.GetFinishStep() == TutorialFinishStep.WAVE_2)
                {
                    TutorialService.ResetTutorialData(delegate
                    {
                        TutorialService.SetFinishStep(TutorialFinishStep.WAVE_2);
                        StartAnim();
                    });
                }
                else
                {
                    StartAnim();
                }
            }, delegate
            {
                TutorialService.ResetTutorialAndUserData(delegate
                {
                    StartAnim();
                });
            });
        }
        else
        {
            StartAnim();
        }
    }

    private void ConfirmResume(System.Action onYes, System.Action onNo)
    {
        SceneManager.Instance.ShowConfirmDialogWithTextNormal("バトル中のデータがあります。", "バトルの途中から再開しますか？", delegate (object[] _params)
        {
            onYes();
        }, delegate (object[] _params)
        {
            onNo();
        });
    }

    private void ChangeBG()
    {
        // The background covers the title while the restore dialogs are open, and all the controls
        // are hidden.
        background.SetActive(true);
        HitButton.SetActive(false);
        btnChangeDevice.SetActive(false);
        btnGooglePlusGo.SetActive(false);
        btnContactUs.SetActive(false);
        footerGo.SetActive(false);
    }

    public IEnumerator RestoreBG()
    {
        // The controls return after 0.3 s. Change-device appears only while the terms are not
        // accepted, matching ShowTitle.
        yield return new WaitForSeconds(0.3f);
        background.SetActive(false);
        HitButton.SetActive(true);
        if (!AniGameTitle.IsTermAccepted)
        {
            btnChangeDevice.SetActive(true);
        }
        btnGooglePlusGo.SetActive(true);
        btnContactUs.SetActive(true);
        footerGo.SetActive(true);
    }

    private void StartAnim()
    {
        // The title is shown when step END is finished or step TITLE_SCREEN is not; any other
        // state goes straight to OnSwitchSynch.
        if (TutorialService.IsFinishStep(TutorialFinishStep.END) || !TutorialService.IsFinishStep(TutorialFinishStep.TITLE_SCREEN))
        {
            if (string.IsNullOrEmpty(HeaderHelper.SessionId))
            {
                // Without a session, a status check runs in the background, and its callback does
                // nothing.
                Loom.Current.StartCoroutine(SceneManager.Instance.CheckStatus(delegate
                {
                }));
            }
            ShowTitle();
        }
        else
        {
            OnSwitchSynch();
        }
    }

    private void ShowTitle()
    {
        // Each reference is null-checked, so ShowTitle still runs with unassigned or destroyed
        // objects.
        if (aniGameTitle != null && aniGameTitle.gameObject != null)
        {
            aniGameTitle.ActiveAnimation();
        }
        if (footerGo != null)
        {
            footerGo.SetActive(true);
        }
        if (btnContactUs != null)
        {
            btnContactUs.SetActive(true);
        }
        if (btnGooglePlusGo != null)
        {
            btnGooglePlusGo.SetActive(true);
        }
        if (!AniGameTitle.IsTermAccepted && btnChangeDevice != null)
        {
            btnChangeDevice.SetActive(true);
        }
    }
}
