/*
 * Plays the reward popup for a completed mission. PassParams takes a MasterMission from args[0],
 * stores its animation bundle id, image and description, decides whether the progress bar shows,
 * and hides the OK button for 2.5 seconds. AfterShow starts the particles, loads the animation
 * prefab from its asset bundle under this dialog, plays two sounds 2.3 seconds apart and, after
 * one second, tweens the progress bar. OnOkClick claims the reward once, plays a diamond or gold
 * effect, then returns the mission. AfterHide stops the particles, destroys the animation and
 * clears its bundle cache.
 */
using AppData;
using static CommonObj;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogRewardMissionViewModel : DialogContext
{
    public ModuleProcessPushMission ProcessBar;
    public ParticleSystem particle;
    public GameObject contentHolder;
    public GameObject btnOk;

    private MissionService missionService = SF.Get<MissionService>();

    private MasterMission masterMission;
    private string assetBundleId = string.Empty;
    private string description = string.Empty;
    private string imageId = string.Empty;

    /// <summary>
    /// Instance made from the loaded prefab; this dialog owns it and destroys it in AfterHide.
    /// </summary>
    private GameObject aniContent;
    private AniGetRewardMission aniGetRewardMission;

    public AttachPrefab DiamondEffect;
    public AttachPrefab GoldEffect;

    [SerializeField] private bool _isShowProcessBar =
        false;

    public bool IsShowProcessBar {
        get {
            return _isShowProcessBar;
        }

        set {
            _isShowProcessBar = value;
            NotifyProperty("IsShowProcessBar", value);
        }
    }

    /// <summary>
    /// Makes OnOkClick claim the reward only once per PassParams.
    /// </summary>
    private bool isCanClick = true;


    public DialogRewardMissionViewModel() { }

    public AudioSource sfx_94;
    public AudioSource sfx_174;

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        isCanClick = true;

        // Without args nothing is reset but the click guard, and the button delay does not start.
        if (args != null && args.Length > 0)
        {
            // A direct cast, so anything other than a MasterMission throws InvalidCastException.
            masterMission = (MasterMission)args[0];

            assetBundleId = masterMission.PopupEndAnimationId;
            imageId = masterMission.PopupEndImageId;
            // A rich-text spacing tag is prefixed to the description that is passed to the
            // animation.
            description = "<cspace=7>" + masterMission.RewardDescription;

            // The bar shows only when push-mission V2 applies and the numeric mission id lies in
            // the inclusive range MISSION_VER2_1 to MISSION_VER2_13; int.Parse throws if any id is
            // not numeric.
            if (!VersionControl.IsApplyPushMissionV2) {
                IsShowProcessBar = false;
            }
            else if (int.Parse(masterMission.Id) >= int.Parse(GameDefine.MISSION_VER2_1) && int.Parse(masterMission.Id) <= int.Parse(GameDefine.MISSION_VER2_13)) {
                IsShowProcessBar = true;
                // InitData runs before SetFakeData loads this mission's values.
                ProcessBar.InitData();
                ProcessBar.SetFakeData(masterMission);
            }
            else {
                IsShowProcessBar = false;
            }

            StartCoroutine(DelayShowBtn());
        }
    }

    /// <summary>
    /// Hides OK for 2.5 seconds, then shows it and makes it interactable again, because
    /// WaitForEffect turns interactivity off.
    /// </summary>
    IEnumerator DelayShowBtn() {
        btnOk.SetActive(false);
        yield return new WaitForSeconds(2.5f);

        btnOk.SetActive(true);
        var btn = btnOk.GetComponent<Button>();
        btn.interactable = true;
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
    }

    public override void AfterHide()
    {
        base.AfterHide();

        // Emission is disabled after Stop; AfterShow turns it back on when it plays the particles.
        if (particle != null)
        {
            particle.Stop();
            var emission = particle.emission;
            emission.enabled = false;
        }

        if (aniContent != null)
        {
            // The cache cleared is the one for assetBundleId, the same id AfterShow loaded unless
            // PassParams has changed it since.
            GameObject.Destroy(aniContent);
            AssetBundleManager.Instance.ClearCacheById(assetBundleId);
        }
    }

    /// <summary>
    /// Waits one second, then tweens the bar under the same V2 range condition that PassParams
    /// uses.
    /// </summary>
    IEnumerator DelaysForEffectPushMission() {
        yield return new WaitForSeconds(1f);

        if (VersionControl.IsApplyPushMissionV2 && int.Parse(masterMission.Id) >= int.Parse(GameDefine.MISSION_VER2_1) && int.Parse(masterMission.Id) <= int.Parse(GameDefine.MISSION_VER2_13)) {
            ProcessBar.TweenFakeData();
        }
    }

    public override void AfterShow()
    {
        base.AfterShow();

        StartCoroutine(DelaysForEffectPushMission());

        // An empty bundle id skips the animation and both sounds.
        if (!string.IsNullOrEmpty(assetBundleId))
        {
            AssetBundleManager.Instance.LoadPrefab(assetBundleId, (go) =>
            {
                // A null prefab leaves aniContent unset, so no sounds play and AfterHide has
                // nothing to destroy.
                if (go == null)
                {
                    return;
                }

                aniContent = GameObject.Instantiate(go) as GameObject;
                // Parented to the dialog with unit scale and zero local position, so it sits at
                // the dialog's origin.
                aniContent.transform.SetParent(this.gameObject.transform);
                aniContent.transform.localScale = Vector3.one;
                aniContent.transform.localPosition = Vector3.zero;
                aniContent.SetActive(true);

                aniGetRewardMission = aniContent.GetComponent<AniGetRewardMission>();
                if (aniGetRewardMission != null)
                {
                    // InitReward fills the popup texts before its AfterShow starts it.
                    aniGetRewardMission.InitReward(imageId, description, masterMission.PopupStartTitle, masterMission.PopupStartContent);
                    aniGetRewardMission.AfterShow();
                }

                PlaySFX(sfx_94);
                // sfx_94 plays at once and sfx_174 plays 2.3 seconds later.
                StartCoroutine(DelaySE());
            }, null);
        }

        if (particle != null)
        {
            particle.Play();
            var emission = particle.emission;
            emission.enabled = true;
        }
    }

    IEnumerator DelaySE() {
        yield return new WaitForSeconds(2.3f);
        PlaySFX(sfx_174);
    }

    public void OnOkClick()
    {
        if (isCanClick)
        {
            isCanClick = false;
            StartCoroutine(WaitForEffect());
        }
    }

    /// <summary>
    /// The reward is claimed before any effect, and the button is disabled. Diamonds take priority
    /// over gold, each with a 1.5 second wait; with neither, the callback fires at once.
    /// </summary>
    IEnumerator WaitForEffect() {

        missionService.ReceiveReward(masterMission.Id,true);

        var btn = btnOk.GetComponent<Button>();
        btn.interactable = false;

        if (masterMission.MasterGameReward.Diamond > 0)
        {
            DiamondEffect.Enabled();
            yield return new WaitForSeconds(1.5f);
        }
        else if (masterMission.MasterGameReward.Gold > 0)
        {
            GoldEffect.Enabled();
            yield return new WaitForSeconds(1.5f);
        }

        DialogCallBack(0, masterMission);
    }

    /// <summary>
    /// Null audio sources are ignored; by default there is no ducking and the value is 0.5.
    /// </summary>
    void PlaySFX(AudioSource audioSource, bool isDucking = false, float value = 0.5f)
    {
        if (audioSource != null) {
            SoundManager._Instance.PlayWithDucking(audioSource, isDucking, value);
        }
    }
}
