/*
 * Drives the gacha screen's background area, which shows either a banner image or a pair of
 * monster skeletons with a row of rarity stars and a comment. UpdateData is the entry point: it
 * hides and resets the current characters, then either loads a banner sprite or loads the original
 * monster's skeleton and stars and passes a delay to the scroll view's SetAutoMove. MoveMonster
 * later runs MoveMonsterAction, which plays a transition effect, fades the original monster out
 * and loads the main monster. It then hands that monster to LoadMainMonster, which fades it in,
 * adds a shadow and reveals the extra stars. The isProgress flag, curentPriorityGacha and the
 * coroutines started by name are shared across these steps, so HideCharacter runs before each new
 * entry is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GachaBackGroundViewModel : ModuleContext
{
    /// <summary>
    /// Duration in seconds of each fade and move tween; LoadMonster resets it to 0.3 in both
    /// branches, and LoadMainMonster adds 0.1 to it.
    /// </summary>
    private float animationTransform = 0.3f;
    /// <summary>
    /// Seconds MoveMonsterAction waits after spawning the transition effect: 0.8 for automatic
    /// rotation and 0 when the user picked the entry; the low-memory path waits half of it.
    /// </summary>
    private float timeWaitEffect = 0.8f;

    public RectTransform comment;
    public GameObject characterMain;
    public MeshRenderer characterMainMeshRenderer;
    public SkeletonAnimation characterMainSkeletonAnimation;
    public GameObject characterOriginal;
    public MeshRenderer characterOriginalMeshRenderer;
    public SkeletonAnimation characterOriginalSkeletonAnimation;
    public CanvasGroup CommentMonsterGacha;
    public Transform effectLocation;
    public GameObject effectTrans;
    public UnityEngine.UI.Image Banner;
    /// <summary>
    /// Must hold at least six star objects, each with an Animator, because InitRarity indexes
    /// entries 0 to 5.
    /// </summary>
    public List<GameObject> listStar = new List<GameObject>();
    public GameObject starHolder;
    public GameObject starPrefab;
    /// <summary>
    /// Stars that InitRarity left in IDLE; OnShowStar triggers SHOW on them one by one after the
    /// main monster appears.
    /// </summary>
    private List<Animator> listStarAnimators = new List<Animator>();

    /// <summary>
    /// True while MoveMonsterAction and LoadMainMonster are fading the characters; while it is set,
    /// AlphaSkeleton ignores outside alpha changes so they don't fight the tweens.
    /// </summary>
    private bool isProgress;
    /// <summary>
    /// Either the instantiated transition effect or, on the low-memory path, an empty GameObject;
    /// LoadMainMonster only animates the main monster in when this is non-null.
    /// </summary>
    private GameObject currentEffect;
    private GameObject characterShadow = null;

    private string _comment;
    private bool _isShowBanner;
    private AppData.MasterMonster _masterMonster;
    private string _bannerId;
    private AppData.MasterMonster _originalMonster;

    public LoopScrollViewGacha LoopScrollViewGacha;
    public SceneGachaViewModel SceneGachaViewModel;

    public string Comment
    {
        get
        {
            return _comment;
        }
        set
        {
            _comment = value;
            NotifyProperty("Comment", value);
        }
    }

    public bool IsShowBanner
    {
        get
        {
            return _isShowBanner;
        }
        set
        {
            _isShowBanner = value;
            NotifyProperty("IsShowBanner", value);
        }
    }

    /// <summary>
    /// Falls back to the current entry's main monster when nothing has been assigned, and caches
    /// that value.
    /// </summary>
    public AppData.MasterMonster MasterMonster
    {
        get
        {
            if (_masterMonster == null && curentPriorityGacha != null)
            {
                _masterMonster = curentPriorityGacha.MasterMonster;
            }
            return _masterMonster;
        }
        set
        {
            _masterMonster = value;
            NotifyProperty("MasterMonster", value);
        }
    }

    public string BannerId
    {
        get
        {
            return _bannerId;
        }
        // Setting the id starts a sprite load; Banner changes only when OnLoadImageComple receives
        // a non-null sprite, otherwise the previous sprite stays.
        set
        {
            _bannerId = value;
            TextureGachaManager.Instance.LoadResourceToSprite(_bannerId, OnLoadImageComple);
        }
    }

    public AppData.MasterMonster OriginalMonster
    {
        get
        {
            if (_originalMonster == null && curentPriorityGacha != null)
            {
                _originalMonster = curentPriorityGacha.OriginalMonster;
            }
            return _originalMonster;
        }
        set
        {
            _originalMonster = value;
        }
    }

    private void OnLoadImageComple(Sprite sprite)
    {
        if (Banner != null && sprite != null)
        {
            Banner.sprite = sprite;
        }
    }

    /// <summary>
    /// Stops everything that could still change the characters: the tweens on both objects and the
    /// two coroutines. StopCoroutine by name only reaches coroutines started by name, which is why
    /// MoveMonsterAction and LoadMainMonster are started with strings. Both skeletons are then
    /// disabled and made fully transparent.
    /// </summary>
    public void HideCharacter()
    {
        LeanTween.cancel(characterOriginal);
        LeanTween.cancel(characterMain);

        StopCoroutine("MoveMonsterAction");
        StopCoroutine("LoadMainMonster");

        if (characterOriginalMeshRenderer.enabled)
        {
            characterOriginalMeshRenderer.enabled = false;
            characterOriginalSkeletonAnimation.enabled = false;
        }
        if (characterMainMeshRenderer.enabled)
        {
            characterMainMeshRenderer.enabled = false;
            characterMainSkeletonAnimation.enabled = false;
        }

        UpdateAlPha(0);
        UpdateAlPhaOriginal(0);
    }

    /// <summary>
    /// Entry currently on display; async skeleton callbacks compare against it to drop results for
    /// an entry the user has already left.
    /// </summary>
    private AppData.MasterGachaBackground.PriorityGachaBackground curentPriorityGacha;

    public string OriginalAnimationID;

    public string AnimationID;

    /// <summary>
    /// Set by UpdateData and cleared when the main monster's skeleton arrives in MoveMonsterAction;
    /// it is read through IsChangeMonster.
    /// </summary>
    public bool isChangeMonster = false;

    public bool isUserClick = false;

    /// <summary>
    /// HideCharacter runs even when priorityGacha is null, so a null argument clears the characters
    /// but keeps the previous entry. Loop types other than banner and recommend get no content.
    /// </summary>
    public void UpdateData(AppData.MasterGachaBackground.PriorityGachaBackground priorityGacha, bool isClick = true)
    {
        HideCharacter();
        isChangeMonster = true;
        isUserClick = isClick;

        if (priorityGacha != null)
        {
            curentPriorityGacha = priorityGacha;

            UpdateAlphaCommentMonster(0);
            DeleteEffect();

            if (priorityGacha.LoopType == GameDefine.GACHA_BANNER)
            {
                LoadBanner(priorityGacha);
            }
            else if (priorityGacha.LoopType == GameDefine.GACHA_RECOMMEND)
            {
                LoadMonster(priorityGacha, isClick);
            }
        }
    }

    public void ClearShadowAndImage()
    {
        Destroy(characterShadow);
    }

    /// <summary>
    /// Public alpha setter for both skeletons, skipped while isProgress is set.
    /// </summary>
    public void AlphaSkeleton(float alpha)
    {
        if (!isProgress)
        {
            UpdateAlPha(alpha);
            UpdateAlPhaOriginal(alpha);
        }
    }

    /// <summary>
    /// Only touches the skeleton alpha once a data asset is assigned; any exception is logged
    /// instead of reaching the caller, which is often a LeanTween update callback.
    /// </summary>
    private void UpdateAlPha(float alpha)
    {
        try
        {
            if (characterMain != null && characterMainSkeletonAnimation != null && characterMainSkeletonAnimation.skeletonDataAsset != null)
            {
                characterMainSkeletonAnimation.skeleton.A = alpha;
            }
        }
        catch (System.Exception e)
        {
            Logger.Log(e.ToString());
        }
    }

    private void UpdateAlPhaOriginal(float alpha)
    {
        try
        {
            if (characterOriginal != null && characterOriginalSkeletonAnimation != null && characterOriginalSkeletonAnimation.skeletonDataAsset != null)
            {
                characterOriginalSkeletonAnimation.skeleton.A = alpha;
            }
        }
        catch (System.Exception e)
        {
            Logger.Log(e.ToString());
        }

    }
    /// <summary>
    /// Pure arithmetic on the comment box height, e.g. a height of 100 gives 100 - 73 + 220 = 247.
    /// </summary>
    public float GetHightButtonVideo()
    {
        return comment.rect.height - 73 + 220;
    }

    private void LoadBanner(AppData.MasterGachaBackground.PriorityGachaBackground priorityGacha)
    {
        IsShowBanner = true;

        if (!string.IsNullOrEmpty(priorityGacha.BannerId))
        {
            BannerId = priorityGacha.BannerId;
        }
    }

    private void LoadMonster(AppData.MasterGachaBackground.PriorityGachaBackground priorityGacha, bool isClick)
    {
        // Shows the original monster first; the main monster only appears later through
        // MoveMonster. Resetting isProgress here releases AlphaSkeleton when HideCharacter stopped
        // a transition half-way and left the flag set.
        if (priorityGacha != null)
        {
            isProgress = false;
            IsShowBanner = false;

            // Puts the original back at its resting height, because MoveMonsterAction moves it up
            // to -80.
            characterOriginal.transform.localPosition = new Vector3(0f, -165f, 0f);

            if (characterShadow != null)
            {
                DestroyImmediate(characterShadow);
            }

            if (priorityGacha.OriginalMonster != null)
            {
                AssetBundleManager.Instance.LoadSkeletonGacha(priorityGacha.OriginalMonster.AnimationId,
                (skeletonAsset) =>
                {
                    try
                    {
                        // The entry check drops a late load that belongs to an entry replaced
                        // while the bundle was loading.
                        if (characterOriginal != null && skeletonAsset != null && curentPriorityGacha == priorityGacha)
                        {
                            LoadSkeletonForCharacter(characterOriginalSkeletonAnimation, skeletonAsset, () =>
                            {
                                characterOriginalSkeletonAnimation.skeleton.A = 1f;
                                characterOriginalSkeletonAnimation.enabled = true;
                                characterOriginalMeshRenderer.enabled = true;

                                // The main monster's rarity sets how many stars are visible and
                                // the original's rarity sets how many start filled. E.g. main 5
                                // and original 3 give stars 0-2 filled, 3-4 idle and revealed
                                // later, and 5 hidden. With no main monster, all visible stars are
                                // filled.
                                var totalOriginal = (int)priorityGacha.OriginalMonster.RarityType;
                                if (priorityGacha.MasterMonster != null)
                                {
                                    InitRarity((int)priorityGacha.MasterMonster.RarityType, totalOriginal);
                                }
                                else
                                {
                                    InitRarity(totalOriginal, totalOriginal);
                                }
                            });
                        }
                    }
                    catch (System.Exception e)
                    {
                        Logger.LogMe(e.Message);
                    }

                }, false);
            }
            else
            {
                // Without an original monster no skeleton is shown here, and all of the main
                // monster's stars are filled at once.
                if (priorityGacha.MasterMonster != null)
                {
                    var totalMain = (int)priorityGacha.MasterMonster.RarityType;
                    InitRarity(totalMain, totalMain);
                }
            }

            // Automatic rotation passes 6.25 to SetAutoMove and keeps the 0.8 s effect wait; a
            // user pick passes 5.25 and skips the effect wait.
            if (!isClick)
            {
                LoopScrollViewGacha.SetAutoMove(6.25f);
                timeWaitEffect = 0.8f;
                animationTransform = 0.3f;
            }
            else
            {
                LoopScrollViewGacha.SetAutoMove(5.25f);
                timeWaitEffect = 0;
                animationTransform = 0.3f;
            }

            // Overwrites the cached monsters so the lazy getters don't keep the previous entry's
            // values.
            MasterMonster = priorityGacha.MasterMonster;
            OriginalMonster = priorityGacha.OriginalMonster;
            Comment = priorityGacha.Comment;
        }
    }

    /// <summary>
    /// Without a customshadow bone, the main character object is cloned, flagged as a clone,
    /// switched to the shadow shader in translucent black and laid flat under the monster by
    /// tilting it 75 degrees. With the bone, a customshadow skeleton slot is tinted to 0.8 alpha
    /// instead.
    /// </summary>
    private void LoadMonsterShadow()
    {
        // Only one cloned shadow exists at a time.
        if (characterShadow != null)
        {
            DestroyImmediate(characterShadow);
        }

        var bone = characterMain.GetComponent<SkeletonAnimation>().skeleton.FindBone("customshadow");
        if (bone == null)
        {
            characterShadow = Instantiate(characterMain, characterMain.transform.localPosition, characterMain.transform.localRotation);
            characterShadow.GetComponent<SkeletonAnimation>().isClone = true;
            Material[] materials = characterShadow.GetComponent<MeshRenderer>().materials;
            if (materials != null)
            {
                Shader shapeShader = Shader.Find("Cylefen/SkeletonShadow");
                for (int i = 0; i < materials.Length; i++)
                {
                    Material material = materials[i];
                    material.shader = shapeShader;
                    material.SetColor("_Color", new Color(0, 0, 0, 0.8f));
                }
            }
            characterShadow.transform.SetParent(characterMain.transform.parent, false);
            characterShadow.transform.localPosition = new Vector3(0f, -160f, 42f);
            characterShadow.transform.localEulerAngles = new Vector3(75f, 0f, 1f);
        }
        else
        {
            var slotShadow = characterOriginalSkeletonAnimation.Skeleton.FindSlot("customshadow");
            if (slotShadow != null)
            {
                slotShadow.SetColor(new Color(1, 1, 1, 0.8f));
            }
        }
    }

    /// <summary>
    /// Only recommend entries transition, and not while the multi-skill or medal-exchange views are
    /// open.
    /// </summary>
    public void MoveMonster()
    {
        if (curentPriorityGacha != null && curentPriorityGacha.LoopType == GameDefine.GACHA_RECOMMEND
            && !SceneGachaViewModel.IsShowMultiSkillGacha
            && !SceneGachaViewModel.IsShowMedalExchange)
        {
            StartCoroutine("MoveMonsterAction");
        }
    }

    private IEnumerator MoveMonsterAction()
    {
        // Unity's overloaded comparison makes this true once the component is destroyed.
        if (this == null) { yield break; }
        isProgress = true;

        LoopScrollViewGacha.ClearCurrentCache();

        yield return null;

        // The full effect runs only when the device reports enough memory. Otherwise the main
        // skeleton is requested early, and an empty GameObject is assigned to currentEffect so
        // that LoadMainMonster's non-null check still passes.
        if (DeviceHelper.IsDeviceMemoryOK() && effectTrans != null && effectLocation != null)
        {
            currentEffect = Instantiate(effectTrans);
            if (currentEffect != null)
            {
                currentEffect.transform.SetParent(effectLocation.transform, false);
                currentEffect.SetActive(true);
            }

            yield return new WaitForSeconds(timeWaitEffect);
        }
        else
        {
            if (MasterMonster != null)
            {
                AssetBundleManager.Instance.LoadSkeletonGacha(MasterMonster.AnimationId,
                (skeletonAsset) => { }, false);
                yield return null;
            }

            currentEffect = new GameObject();
            yield return null;

            yield return new WaitForSeconds(timeWaitEffect / 2f);
        }

        yield return null;

        // The original fades out and rises to -80 over animationTransform; only then is it hidden
        // and the main skeleton requested. isChangeMonster is cleared only when that load succeeds
        // and the object is still active.
        if (MasterMonster != null && characterOriginal != null && characterOriginalMeshRenderer != null)
        {
            // Thứ tự mấy cái lệnh bên dưới case riêng, đừng thay đổi.
            LeanTween.value(characterOriginal, 1, 0, animationTransform)
            .setOnUpdate(UpdateAlPhaOriginal);

            LeanTween.moveLocalY(characterOriginal, -80f, animationTransform);

            yield return new WaitForSeconds(animationTransform);

            characterOriginalMeshRenderer.enabled = false;
            characterOriginalSkeletonAnimation.enabled = false;

            AssetBundleManager.Instance.LoadSkeletonGacha(MasterMonster.AnimationId, (skeletonAsset) =>
            {
                if (skeletonAsset != null && gameObject.activeSelf && this != null)
                {
                    isChangeMonster = false;
                    StartCoroutine("LoadMainMonster", skeletonAsset);
                }
            }, false);
            yield return null;
        }
    }
    public void UpdateAlphaCommentMonster(float alpha)
    {
        if (CommentMonsterGacha != null)
        {
            CommentMonsterGacha.alpha = alpha;
        }
    }
    /// <summary>
    /// The main monster starts transparent at -70 and tweens to opaque at -165 while the comment
    /// fades in, all over animationTransform + 0.1 (0.4 s by default). Then isProgress clears, the
    /// shadow is built, and after another equal wait the stars are revealed. Without currentEffect
    /// the skeleton is assigned but stays hidden. All tweens target characterMain, so HideCharacter
    /// cancels them together.
    /// </summary>
    private IEnumerator LoadMainMonster(SkeletonDataAsset skeletonAsset)
    {
        if (characterMain != null && this != null && skeletonAsset != null)
        {
            LoadSkeletonForCharacter(characterMainSkeletonAnimation, skeletonAsset);
            yield return null;
            if (currentEffect != null)
            {
                characterMainSkeletonAnimation.skeleton.A = 0;
                yield return null;
                characterMain.transform.localPosition = new Vector3(0f, -70, 0f);
                yield return null;
                characterMainSkeletonAnimation.enabled = true;
                yield return null;
                characterMainMeshRenderer.enabled = true;
                yield return null;

                LeanTween.value(characterMain, 0, 1, animationTransform + 0.1f)
                .setOnUpdate(UpdateAlPha);

                yield return null;

                LeanTween.moveLocalY(characterMain, -165, animationTransform + 0.1f);

                yield return null;

                LeanTween.value(characterMain, 0, 1, animationTransform + 0.1f)
                .setOnUpdate(UpdateAlphaCommentMonster);

                yield return null;


                yield return new WaitForSeconds(animationTransform + 0.1f);

                isProgress = false;

                LoadMonsterShadow();

                yield return null;

                yield return new WaitForSeconds(animationTransform + 0.1f);

                OnTransformStar();
                yield return null;
            }


        }
        yield return null;
    }

    /// <summary>
    /// Removes the effect, or the empty object, within this call, so a new entry doesn't start with
    /// the previous effect on screen.
    /// </summary>
    public void DeleteEffect()
    {
        if (currentEffect != null)
        {
            DestroyImmediate(currentEffect);
        }
    }

    /// <summary>
    /// Six fixed slots: an index below numFill gets FILL, an index from numFill up to total gets
    /// IDLE and is queued for the later reveal, and an index at or above total is hidden.
    /// </summary>
    private void InitRarity(int total, int numFill)
    {
        listStarAnimators.Clear();
        for (int i = 0; i < 6; i++)
        {
            if (i < total)
            {
                var star = listStar[i];
                Battle.Utils.ActiveObject(star, true);

                var animator = star.GetComponent<Animator>();

                if (i < numFill)
                {
                    animator.SetTrigger("FILL");
                }
                else
                {
                    animator.SetTrigger("IDLE");
                    listStarAnimators.Add(animator);
                }
            }
            else
            {
                Battle.Utils.ActiveObject(listStar[i], false);
            }
        }
    }

    private int countAnim;
    private float timeCap = 1f;

    /// <summary>
    /// Spreads the reveal over about one second: with 2 queued stars each waits 0.5 s. With none
    /// queued the division gives infinity, but OnShowStar ends before it waits.
    /// </summary>
    private void OnTransformStar()
    {
        countAnim = 0;
        timeCap = (1f / listStarAnimators.Count);

        StartCoroutine(OnShowStar());
    }

    /// <summary>
    /// Triggers one star, waits timeCap and restarts itself for the next star until the queue is
    /// used up.
    /// </summary>
    private IEnumerator OnShowStar()
    {
        if (countAnim >= listStarAnimators.Count) { yield break; }

        var anim = listStarAnimators[countAnim++];
        anim.SetTrigger("SHOW");

        yield return new WaitForSeconds(timeCap);
        StartCoroutine(OnShowStar());
    }

    /// <summary>
    /// Assigning a new data asset needs Reset to rebuild the skeleton; the same asset is left
    /// untouched. The callback runs synchronously either way.
    /// </summary>
    private void LoadSkeletonForCharacter(SkeletonAnimation skeletonAnimation, SkeletonDataAsset skeletonAsset, System.Action callBack = null)
    {
        if (skeletonAnimation.skeletonDataAsset != skeletonAsset)
        {
            skeletonAnimation.skeletonDataAsset = skeletonAsset;
            skeletonAnimation.Reset();
            skeletonAnimation.customShaderName = "Cylefen/SkeletonGacha";
        }
        if (callBack != null) callBack();
    }

    //Check show Text hidden monster.
    public bool IsChangeMonster()
    {
        // Banner entries never report a monster change.
        if (curentPriorityGacha != null && curentPriorityGacha.LoopType == GameDefine.GACHA_BANNER)
        {
            return false;
        }

        return isChangeMonster;
    }
}
