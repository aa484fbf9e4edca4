/*
 * Shows an unlock banner whose id is the first argument. A master resource of asset-bundle type
 * loads a prefab into panel, and IsReadyShow stays false until it arrives. Any other resource type
 * shows the image and notifies BannerImage. On MyPage with a MypageViewModel as the second
 * argument, the banner id turns on one of three unlock effects, and OnOkClick turns the same one
 * off after the OK callback. AfterShow plays the prefab's "AnimShow" and delays the OK button.
 */
using System;
using AppData;
using UnityEngine;
using UnityEngine.UI;

public class DialogUnlockGachaViewModel : DialogContext
{
    /// <summary>
    /// Holds the banner id on both paths, and the effect checks in PassParams and OnOkClick compare
    /// against it.
    /// </summary>
    private string _bannerImage = string.Empty;
    private MypageViewModel controlUI;
    private GameObject createObj = null;
    public string BannerPrefab = string.Empty;
    public GameObject panel;
    public GameObject image;
    public Button okBtn;

    #region Properties
    public string BannerImage
    {
        get
        {
            return _bannerImage;
        }
        set
        {
            _bannerImage = value;
            NotifyProperty("BannerImage", value);
        }
    }
    #endregion

    private Action afterShowTrigger = null;
    public override void AfterShow()
    {
        base.AfterShow();

        // The OK button appears at once unless a prefab instance with an Animator exists.
        if (BannerPrefab != string.Empty && createObj != null) {
            var animator = createObj.GetComponent<Animator> ();
            if (animator != null) {
                animator.Play ("AnimShow");
                // Waits 4.5 seconds before the button appears.
                float delayShow = 4.5f;
                RunUtil.RunAfter (this, delayShow, () => {
                    okBtn.gameObject.SetActive (true);
                });
            } else {
                okBtn.gameObject.SetActive (true);
            }
        } else {
            okBtn.gameObject.SetActive (true);
        }
    }

    private bool _isLoadAssetCompleted;

    public override bool IsReadyShow
    {
        get
        {
            return _isLoadAssetCompleted;
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Cleared on every call so that a banner from a previous prefab call does not make
        // AfterShow animate.
        BannerPrefab = string.Empty;
        CRUD<AppData.MasterResource> crudResource = CRUDFactory.GetCRUDByModel<AppData.MasterResource>();
        AppData.MasterResource masterResource = crudResource.FindById(args[0].ToString());

        // Ready by default, and reset to false only for the prefab load below.
        _isLoadAssetCompleted = true;

        if (masterResource.ResourceType == ResourceTypeEnum.ASSET_BUNDLE)
        {
            _isLoadAssetCompleted = false;
            image.SetActive (false);
            BannerPrefab = args[0].ToString();
            _bannerImage = BannerPrefab;
            AssetBundleManager.Instance.LoadPrefab(args[0].ToString(), (GameObject prefab) =>
                    {
                    _isLoadAssetCompleted = true;
                    // The old instance is destroyed only when the new load reports back.
                    if(createObj != null) {
                    UnityEngine.MonoBehaviour.DestroyImmediate (createObj, true);
                    }
                    if(prefab != null) {
                    createObj = UnityEngine.MonoBehaviour.Instantiate(prefab);
                    createObj.transform.SetParent(panel.transform);
                    createObj.transform.localScale = new Vector3(1, 1, 1);
                    }
                    }
                    );
        }
        else
        {
            // The image path also removes any prefab instance left from an earlier call.
            if(createObj != null) {
                UnityEngine.MonoBehaviour.DestroyImmediate (createObj, true);
            }
            image.SetActive (true);
            // BannerImage is only notified on this path. A prefab banner stores its id without
            // notifying, and that id drives the effect checks below.
            BannerImage = args[0].ToString();
        }

        // The effects apply only with exactly two arguments while the MyPage scene is current.
        if (args.Length == 2 && SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_MYPAGE)
        {
            controlUI = args[1] as MypageViewModel;
			if (controlUI != null && !string.IsNullOrEmpty(BannerImage)) {
				// Ids are checked in order and the first match wins. Only the guild match also
				// clears IsBlockGuild.
				if (BannerImage == SF.Get<MasterAppSettingService> ().GetConfig<CommonResource> ().UnlockEventVeryHardId) {
					controlUI.ShowEffectForUnlockEventVeryHard (true);
				} else if (BannerImage == SF.Get<MasterAppSettingService> ().GetConfig<CommonResource> ().UnlockGachiId) {
					controlUI.ShowEffectForUnlockGachi (true);
				} else if (BannerImage == SF.Get<MasterAppSettingService> ().GetConfig<GuildConfig> ().UnlockGuildBannerId) {
                    controlUI.IsBlockGuild = false;
					controlUI.ShowEffectForUnlockGuild (true);
				}
			}
        }
    }

    public void OnOkClick() 
    {
        // The dialog callback fires before the effects are turned off.
        DialogCallBack((int)DialogButtonTypeEnum.OK);
        if (SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_MYPAGE && controlUI != null && !string.IsNullOrEmpty(BannerImage))
        {
            if (BannerImage == SF.Get<MasterAppSettingService>().GetConfig<CommonResource>().UnlockEventVeryHardId)
            {
                controlUI.ShowEffectForUnlockEventVeryHard(false);
            }
            else if (BannerImage == SF.Get<MasterAppSettingService>().GetConfig<CommonResource>().UnlockGachiId)
            {
                controlUI.ShowEffectForUnlockGachi(false);
            }
			else if (BannerImage == SF.Get<MasterAppSettingService>().GetConfig<GuildConfig>().UnlockGuildBannerId)
			{
				controlUI.ShowEffectForUnlockGuild(false);
				// The guild unlock also stores 0 under SHOW_UNLOCK_GUILD in user preferences.
				SF.Get<UserPreferenceService>().SetInt(GameDefine.SHOW_UNLOCK_GUILD, 0);
			}
        }
    }

    public void OnClickCancel()
    {
        DialogCallBack((int)DialogButtonTypeEnum.Cancel);
    }
}
