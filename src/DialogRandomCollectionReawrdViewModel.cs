/*
 * Presents a single monster's Spine skeleton over an LWF background, then plays an Animator
 * trigger named after the rental status. PassParams stores the monster and the status and starts
 * loading the skeleton asset. BeforeShow shrinks and enables the skeleton and starts
 * OnShowBackground, which loads the background, waits a delay that depends on the status and fires
 * the trigger. AfterHide tears down the LWF components and caches and detaches the skeleton data,
 * so each show loads everything again. OnWaitForNextScene closes the dialog with result 0 after
 * 1.5 seconds, and PlaySoundWith maps numeric ids to the serialized audio sources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppData;
using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// dialog hiển thị chi tiết monster
/// </summary>

[BasicView]
public class DialogRandomCollectionReawrdViewModel : DialogContext
{
    #region Animations cho background vĩnh viễn.
    public Animator aniRental;
    #endregion

    #region Animations cho background hoặc camera khi xoay.
    public GameObject MainMonster;
    public GameObject rentalGo;
    public GameObject skeleton;
    /// <summary>
    /// Assigned in OnShowBackground and destroyed in destroyLWF.
    /// </summary>
    private LWFObject bg_LWF;
    public Camera lwfCam;
    public GameObject bg_Go;
    /// <summary>
    /// Combined as resourcePath + bg + "bg", giving "LWF/bg/bg" as the background file and
    /// "LWF/bg/" as its folder.
    /// </summary>
    private string resourcePath = "LWF/";
    private string bg = "bg/";

    private LWFObject ef1_round_yellow_LWF;
    public GameObject ef1_round_yellow_GO;

    #endregion

    public override void PassParams(params object[] args)
    {
        // args[0] must be an AppData.UserMonster and args[1] a RentalStatusTypeEnum. The skeleton
        // load starts here, before the show, using the monster's AnimationId.
        if (args != null && args.Length > 0)
        {
            UserMonster =(AppData.UserMonster)args[0];
            rentalType = (RentalStatusTypeEnum) args[1];
            OnLoadMonsterImg(UserMonster.MasterMonster.AnimationId);
        }
    }

    /// <summary>
    /// Defaults to RENTAL, which gets the longest delay in OnShowBackground, until PassParams sets
    /// it.
    /// </summary>
    private RentalStatusTypeEnum rentalType = RentalStatusTypeEnum.RENTAL;

    private AppData.UserMonster _userMonster;

    public AppData.UserMonster UserMonster
    {
        get
        {
            return _userMonster;
        }
        set
        {
            _userMonster = value;
        }
    }

    #region SFX
    public AudioSource sfx_68;
    public AudioSource sfx_69;
    public AudioSource sfx_70;
    public AudioSource sfx_71;
    public AudioSource sfx_161;

    /// <summary>
    /// Only ids 68, 69, 70, 71 and 161 play a sound, each with value 0.5 and without ducking; any
    /// other id does nothing.
    /// </summary>
    public void PlaySoundWith(int id)
    {
        switch (id)
        {
            case 68:
                PlaySFX(sfx_68, false, 0.5f);
                break;
            case 69:
                PlaySFX(sfx_69, false, 0.5f);
                break;
            case 70:
                PlaySFX(sfx_70, false, 0.5f);
                break;
            case 71:
                PlaySFX(sfx_71, false, 0.5f);
                break;
            case 161:
                PlaySFX(sfx_161, false, 0.5f);
                break;
        }
    }

    private void PlaySFX(AudioSource audioSource, bool isDucking = false, float value = 0.5f)
    {
        // Audio sources that are not assigned are skipped.
        if (audioSource != null)
        {
            SoundManager._Instance.PlayWithDucking(audioSource, isDucking, value);
        }
    }
    #endregion

    #region Animations truyền thống
    protected override IEnumerator HideTransition()
    {
        // Both transitions wait one frame before the fade coroutine runs, and they finish only
        // when the fade does.
        yield return null;
        yield return StartCoroutine(FadeOut());
    }

    protected override IEnumerator ShowTransition()
    {
        yield return null;
        yield return StartCoroutine(FadeIn());
    }
    #endregion

    public override void BeforeShow()
    {
        base.BeforeShow();
        // The skeleton's x and y scale start at a tenth each time the dialog is about to show.
        skeleton.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
        // rentalGo is hidden here so that OnShowBackground's later SetActive(true) brings it in
        // after the delay.
        if (rentalGo.activeSelf)
        {
            rentalGo.SetActive(false);
        }
        StartCoroutine(OnShowBackground());
        skeleton.SetActive(true);
    }

    public override void AfterHide()
    {
        base.AfterHide();
        rentalGo.SetActive(false);
        destroyLWF();
        // Clearing the data asset leaves the skeleton empty until OnLoadMonsterImg assigns a new
        // one on the next PassParams.
        skeleton.GetComponent<SkeletonAnimation>().skeletonDataAsset = null;
        skeleton.SetActive(false);
    }

    public override List<ContextEnum> HideModules()
    {
        // The header and footer modules are hidden while this dialog is up.
        return new List<ContextEnum>() {ContextEnum.MODULE_FOOTER, ContextEnum.MODULE_HEADER};
    }

    private IEnumerator OnShowBackground()
    {
        // Waits for the end of the frame before touching the LWF components.
        yield return new WaitForEndOfFrame();
        // Reuses an LWFObject already on the object or adds one. After destroyLWF has removed
        // them, the next show adds fresh ones.
        if (bg_Go.GetComponent<LWFObject>() == null)
        {
            bg_LWF = bg_Go.AddComponent<LWFObject>();
        }
        else
        {
            bg_LWF = bg_Go.GetComponent<LWFObject>();
        }

        if (ef1_round_yellow_GO.GetComponent<LWFObject>() == null)
        {
            ef1_round_yellow_LWF = ef1_round_yellow_GO.AddComponent<LWFObject>();
        }
        else
        {
            ef1_round_yellow_LWF = ef1_round_yellow_GO.GetComponent<LWFObject>();
        }

        bg_LWF.Load(resourcePath + bg + "bg", resourcePath + bg, string.Empty, 0, 1f, 0, lwfCam, true, false);

        // RENTAL waits 4 seconds; BE_RENTAL and every other status wait 1 second.
        if (rentalType == RentalStatusTypeEnum.RENTAL)
        {
            yield return new WaitForSeconds(4);
        }
        else if (rentalType == RentalStatusTypeEnum.BE_RENTAL)
        {
            yield return new WaitForSeconds(1);
        }
        else
        {
            yield return new WaitForSeconds(1);
        }
        rentalGo.SetActive(true);

        // Both branches set a trigger whose name is the status enum member's name, so the Animator
        // needs one trigger per status.
        if (rentalType == RentalStatusTypeEnum.RENTAL)
        {
            aniRental.SetTrigger(RentalStatusTypeEnum.RENTAL.ToString());
        }
        else
        {
            aniRental.SetTrigger(rentalType.ToString());
        }
    }

    private void destroyLWF()
    {
        // Clears the shared loader and destroys both components, then unloads the LWF resource
        // cache and unused Unity assets so the background's resources are released.
        LWFObject.SetLoader(null);
        Destroy(bg_LWF);
        Destroy(ef1_round_yellow_LWF);
        LWF.UnityRenderer.ResourceCache.SharedInstance().UnloadAll();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// chờ chuyển context
    /// </summary>
    public void OnWaitForNextScene()
    {
        // Result 0 is reported 1.5 seconds after this is called.
        StartCoroutine(SwitchScene());
    }

    /// <summary>
    /// kích hoạt dialog show animation action collection
    /// </summary>
    /// <returns></returns>
    private IEnumerator SwitchScene()
    {
        //hoàn thành animation next scene
        yield return new WaitForSeconds(1.5f);
        DialogCallBack(0);
    }

    /// <summary>
    /// bắt sự kiện clisk ok
    /// </summary>
    public void OnClickOK()
    {
    }

    /// <summary>
    /// fade in out monster
    /// </summary>
    /// <param name="go"> monster </param>
    /// <param name="from">from alpha</param>
    /// <param name="to">alpha xuất hiện </param>
    /// <param name="time"></param>
    private void AlphaMonsterAt(GameObject go, float from, float to, float time)
    {
        MeshRenderer mesh = go.GetComponent<MeshRenderer>();
        SkeletonAnimation skeleton = go.GetComponent<SkeletonAnimation>();
        // The tween starts only when the renderer is enabled and a skeleton asset is loaded.
        if (mesh.enabled && skeleton.skeletonDataAsset != null)
        {
            LeanTween.value(go, from, to, time).setOnComplete((object newVal) =>
            {
                float alpha = Convert.ToSingle(newVal);
                skeleton.skeleton.A = alpha;
            });
        }
    }

    /// <summary>
    /// load monster
    /// </summary>
    /// <param name="id">id monster</param>
    private void OnLoadMonsterImg(string id)
    {
        // The skeleton is set up in the load callback. Reset rebuilds it from the new asset before
        // the alpha, shader name and slots are touched, so those lines must stay after it.
        AssetBundleManager.Instance.LoadSkeletonGacha(id, (skeletonAsset) =>
        {
            var skeletonAnimation = skeleton.GetComponent<SkeletonAnimation>();
            skeletonAnimation.skeletonDataAsset = skeletonAsset;
            skeletonAnimation.Reset();
            skeletonAnimation.Skeleton.A = 1;
            skeletonAnimation.customShaderName = "Spine/Skeleton";
            
            // When the asset has a "customshadow" slot, its attachment is removed so it is not
            // drawn; assets without that slot are left alone.
            Slot shadow = skeletonAnimation.Skeleton.FindSlot("customshadow");
            if (shadow != null)
            {
                shadow.Attachment = null;
            }
            CheckScaleMonster();
        }, true);
    }

    private void CheckScaleMonster()
    {
        // Applies a fixed uniform scale of 77 to MainMonster after each skeleton load.
        MainMonster.transform.localScale = new Vector3(77, 77, 77);
    }
}
