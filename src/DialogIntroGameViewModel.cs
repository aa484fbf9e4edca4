/*
 * Shows a forced intro dialog that loads a prefab from an asset bundle and places it under
 * ParentObject. PassParams resets the state, hides the close button, picks its label and starts
 * the load. IsReadyShow stays false until the load callback runs, whether the load succeeds or
 * fails. When no bundle id is given, the dialog reports ready at once and AfterShow closes it.
 * AfterHide clears the bundle cache and destroys the first child it finds under ParentObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogIntroGameViewModel : DialogContext
{
    public GameObject ParentObject;
    public Button BtnClose;
    public CanvasGroup CanvasBtn;
    bool _isLoadAssetCompleted;
    string _assetBundleId = string.Empty;
    string _textBtnClose = string.Empty;

    #region Binding Property

    public string AssetBundleId
    {
        get { return _assetBundleId; }
        set
        {
            _assetBundleId = value;
            NotifyProperty("AssetBundleId", value);
        }
    }

    public string TextBtnClose
    {
        get { return _textBtnClose; }
        set
        {
            _textBtnClose = value;
            NotifyProperty("TextBtnClose", value);
        }
    }

    public override bool IsReadyShow
    {
        get { return _isLoadAssetCompleted; }
    }

    #endregion

    protected override void Awake()
    {
        base.Awake();
        // Marks the dialog as forced for the DialogContext base, which handles what that flag
        // means.
        IsForceDialog = true;
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        // Resets the flag on every call because the same instance is reused, so a previous show's
        // completion does not leak into this one.
        _isLoadAssetCompleted = false;
        HideBtnClose();
        TextBtnClose = GameDefine.OK;

        // args[0] is required and throws when args is empty. Its string form is the bundle id.
        AssetBundleId = args[0].ToString();
        if(AssetBundleId == SF.Get<MasterAppSettingService>().GetConfig<AppData.IntroGameConfig>().IntroResource5) {
            SceneManager.Instance.HeaderViewModel.BlockScreen = true;
        }

        // The optional args[1] goes through bool.Parse, so it must read as true or false, or the
        // call throws. A value of false switches the label from OK to NEXT.
        if (args.Length > 1 && !bool.Parse(args[1].ToString()))
        {
            TextBtnClose = GameDefine.NEXT;
        }

        if (!string.IsNullOrEmpty(AssetBundleId))
        {
            LoadAssetBundle();
        }
        else
        {
            // With no bundle there is nothing to wait for, so the dialog is ready at once and
            // AfterShow closes it.
            _isLoadAssetCompleted = true;
        }
    }

    public override void AfterShow()
    {
        base.AfterShow();

        if (string.IsNullOrEmpty(AssetBundleId))
        {
            DialogCallBack(0);
        }
    }

    void LoadAssetBundle()
    {
        // On success the close button stays hidden until something calls OnShowBtnClose. On
        // failure it is shown right away so the player can still leave the dialog.
        AssetBundleManager.Instance.LoadPrefab(AssetBundleId, go =>
        {
            if (go != null)
            {
                _isLoadAssetCompleted = true;
                GameObject instance = Instantiate(go);
                instance.transform.SetParent(ParentObject.transform, false);
            }
            else
            {
                _isLoadAssetCompleted = true;
                OnShowBtnClose();
            }
        });
    }

    public void OnShowBtnClose()
    {
        ShowBtnClose();
    }

    public void OnCloseDialog()
    {
        DialogCallBack(0);
    }

    void HideBtnClose()
    {
        CanvasBtn.alpha = 0;
        BtnClose.interactable = false;
    }

    void ShowBtnClose()
    {
        BtnClose.interactable = true;
        CanvasBtn.alpha = 1;
    }

    public override void AfterHide()
    {
        base.AfterHide();

        if (!string.IsNullOrEmpty(AssetBundleId))
        {
            // Runs only when a bundle id was set, so hiding an empty dialog does not touch the
            // cache or the children.
            AssetBundleManager.Instance.ClearCacheById(AssetBundleId);
            if (ParentObject.transform.childCount > 0)
            {
                Transform trans = ParentObject.transform.GetChild(0);
                if (trans.gameObject != null)
                {
                    Object.Destroy(trans.gameObject);
                }
            }
        }
    }
}
