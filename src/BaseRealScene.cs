/*
 * Serves as the shared base behaviour for each real scene and handles its dialogs and the Escape
 * key. Awake publishes the component as the static Instance and reports the loaded level name to
 * SceneManager. It then waits one frame before calling InitRealScene. Force dialogs are tracked
 * through RegisterBackClick and UnregisBackClidck, and HideHorceDialog can close them. LateUpdate
 * turns an Escape press into OnEscape followed by EscapeInternal, unless a visible force dialog or
 * another dialog blocks it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class BaseRealScene : MonoBehaviour
{
    public static BaseRealScene Instance
    {
        get;
        private set;
    }

    public Camera CameraUI;
    public Transform DialogRoot;
    public CanvasScaler Scaler;

    public delegate void EscapeDelegate();

    public event EscapeDelegate OnEscape;

    /// <summary>
    /// Holds only dialogs with IsForceDialog set, in registration order. The parameterless
    /// HideHorceDialog treats the last entry as the topmost.
    /// </summary>
    private List<DialogContext> ForceDialogBackClick = new List<DialogContext>();
    /// <summary>
    /// Lists contexts that do not block Escape while showing; Awake adds DIALOG_MENU_BATTLE.
    /// </summary>
    private List<ContextEnum> lstShowingDialog = new List<ContextEnum>();

    protected virtual void Awake()
    {
        SceneManager.Instance.SetLoadedLevelName(Application.loadedLevelName);
        Instance = this;
        Scaler = GetComponent<CanvasScaler>();
        // Yielding one frame makes InitRealScene run after this Awake has set Instance.
        StartCoroutine(DelayInitContext());
        lstShowingDialog.Add(ContextEnum.DIALOG_MENU_BATTLE);
        GUIAsyncController.IsShowDialogTime = false;
    }

    private IEnumerator DelayInitContext()
    {
        yield return null;
        Logger.Log("Current Real Scene", Application.loadedLevelName, string.Empty);
        SceneManager.Instance.InitRealScene();
    }

    public virtual void PassParams(params object[] args)
    {
    }

    public void RegisterBackClick(DialogContext dialog)
    {
        if (dialog.IsForceDialog)
        {
            ForceDialogBackClick.Add(dialog);
        }
    }

    /// <summary>
    /// Calls Hide on the first registered match only and leaves it in the list.
    /// </summary>
    public bool HideHorceDialog(ContextEnum contextEnum)
    {
        if (ForceDialogBackClick != null && ForceDialogBackClick.Count > 0)
        {
            foreach (DialogContext dialogContext in ForceDialogBackClick)
            {
                if (dialogContext != null && dialogContext.CurrentContextEnum == contextEnum)
                {
                    dialogContext.Hide();
                    return true;
                }
            }
        }
        return false;
    }


    /// <summary>
    /// Pops from the end and discards destroyed entries. For example, with [A, destroyed B], B is
    /// dropped, then A is removed and force-hidden, and the result is true.
    /// </summary>
    public bool HideHorceDialog()
    {
        if (ForceDialogBackClick != null && ForceDialogBackClick.Count > 0)
        {   
            while (ForceDialogBackClick.Count > 0)
            {
                DialogContext dialogContext = ForceDialogBackClick[ForceDialogBackClick.Count - 1];
                ForceDialogBackClick.RemoveAt(ForceDialogBackClick.Count - 1);
                if (dialogContext)
                {
                    dialogContext.ForceHide();
                    return true;
                }
            }
        }
        return false;
    }

    public List<DialogContext> GetCurrentForceDialogs()
    {
        // Returns the live list, so changes made by callers alter Escape handling.
        return ForceDialogBackClick;
    }

    public void UnregisBackClidck(DialogContext dialog)
    {
        if (dialog.IsForceDialog)
        {
            ForceDialogBackClick.Remove(dialog);
        }
    }

    protected virtual void LateUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (RealSceneDefine.MY_PAGE.Equals(Application.loadedLevelName) && SceneManager.Instance != null && SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.Context.IsInorgeBackKey)
            {
                return;
            }
            if (OnEscape != null)
            {
                // Any registered force dialog whose status is not HIDE swallows the key.
                foreach (DialogContext dialogContext in ForceDialogBackClick)
                {
                    if (dialogContext != null && dialogContext.Status != DialogContext.ContextStatus.HIDE)
                    {
                        return;
                    }
                }
                if (SceneManager.Instance.HasDialog && !SceneManager.Instance.IsShowingContext(lstShowingDialog))
                {
                    return;
                }
                // With no subscriber to OnEscape, EscapeInternal is skipped as well.
                OnEscape();
                EscapeInternal();
            }
        }
    }

    public virtual void EscapeInternal()
    {

    }

    public virtual void Preload() { }

    public virtual void OnDestroy() { }
}
