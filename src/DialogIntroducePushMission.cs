/*
 * Shows a push-mission introduction banner, either as a prefab loaded from an asset bundle or as
 * an image bound through BannerId. PassParams reads the resource id from args[0] and optional
 * flags from args[1] and args[2]. While the prefab loads, IsReadyShow reports false. AfterShow
 * plays the sound when it is enabled and shows the OK button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pushを流すイベント情報Dialog
/// </summary>
public class DialogIntroducePushMission : DialogContext
{
    public Button BtnOk;
    public AttachSound SE287;

    public GameObject panel;
    public GameObject image;

    #region Binding mode
    [SerializeField] string _bannerId = string.Empty;
    #endregion

    GameObject createObj;

    private bool _isLoadAssetCompleted;

    /// <summary>
    /// Both flags keep their values from the previous PassParams when fewer arguments are passed.
    /// </summary>
    bool playSound = true;
    bool delayShowOkeBtn = true;

    #region Properties
    public string BannerId
    {
        get { return _bannerId; }
        set
        {
            _bannerId = value;
            NotifyProperty("BannerId", value);
        }
    }

    public override bool IsReadyShow
    {
        get { return _isLoadAssetCompleted; }
    }

    #endregion

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        if(this.createObj != null)
        {
            // Destroys the banner from a previous use so repeated use does not stack instances.
            GameObject.DestroyImmediate(this.createObj, true);
        }

        _isLoadAssetCompleted = true;

        CRUD<AppData.MasterResource> crud = CRUDFactory.GetCRUDByModel<AppData.MasterResource>();

        var imgResouce = crud.FindById(args[0].ToString());

        if (args.Length > 1)
        {
            // args[1] goes through bool.Parse, so "True" or "false" in any letter case works and
            // other text throws FormatException. args[2] must be a boxed bool.
            playSound = bool.Parse(args[1].ToString());

            if(args.Length > 2)
            {
                delayShowOkeBtn = (bool)args[2];
            }
        }

        //AssetBundle
        if (imgResouce != null && imgResouce.ResourceType == ResourceTypeEnum.ASSET_BUNDLE)
        {
            _isLoadAssetCompleted = false;

            AssetBundleManager.Instance.LoadPrefab(args[0].ToString(), (obj) =>
            {
                // Set even when the prefab is null, so the dialog can still be shown.
                _isLoadAssetCompleted = true;
                if (obj != null)
                {
                    createObj = GameObject.Instantiate(obj);
                    createObj.transform.SetParent(panel.transform);
                    createObj.transform.localScale = new Vector3(1, 1, 1);
                    image.SetActive(false);
                    // Places the banner directly after the panel's first child.
                    createObj.transform.SetSiblingIndex(1);
                }
            });
        }
        else
        {
            this.BannerId = args[0].ToString();
            image.SetActive(true);
        }
    }

    public override void AfterShow()
    {
        base.AfterShow();
        if (this.playSound)
        {
            this.PlaySFX287();
        }
        this.BtnOk.gameObject.SetActive(true);
    }

    /// <summary>
    /// Waits one frame, plus two more seconds when delayShowOkeBtn is set, then plays the sound and
    /// reveals the OK button.
    /// </summary>
    IEnumerator DelayShowBtn()
    {
        yield return null;

        if (this.delayShowOkeBtn)
        {
            yield return new WaitForSeconds(2f);
        }

        if (this.playSound)
        {
            this.PlaySFX287();
        }

        this.BtnOk.gameObject.SetActive(true);
    }

    public void OnCloseDialog()
    {
        DialogCallBack(0);
    }

    /// <summary>
    /// SE after show
    /// </summary>
    public void PlaySFX287()
    {
        // SE287 is optional; without it no sound plays.
        if (SE287 != null)
        {
            SE287.Play(false);
        }
    }
}
