/*
 * Plays the strengthen animation for a monster and then leads to the strengthen result scene.
 * PassParams reads the strengthened monster, the previous monster and the material monsters from
 * its argument array, and works out the outcome flags and which overlimit threshold was crossed.
 * BeforeShow lays out the material thumbnails and loads the LWF background, whose "StartAnimation"
 * event registers "showChar" to start a coroutine chain: show the monster, fly the materials in,
 * pull them into the monster, then play either the strengthen effect or the overlimit sequence.
 * Without a threshold crossing the scene switches by itself; with one, clickTag is shown and
 * OnSwitchScene moves on. AfterHide tears down LWF objects and skeleton data, and
 * ForceDestroyScene aborts scheduled Run callbacks kept in runList.
 */
using UnityEngine;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using LWF;
using LWF.UnityRenderer;
using AppData;

[BasicView]
public class StrengthenAniViewModel : SceneContext
{
    /// <summary>
    /// Overlimit level thresholds; CheckOverLimitRange returns one of these as overLimitType, and
    /// OVERLIMIT_STONE_1 also serves as the skeleton sorting order on the plain strengthen path.
    /// </summary>
    private const int OVERLIMIT_STONE_1 = 10;
    private const int OVERLIMIT_STONE_2 = 30;
    private const int OVERLIMIT_STONE_3 = 60;
    private const int OVERLIMIT_STONE_4 = 99;

    /// <summary>
    /// Tween duration for each material move; timeSpace sets the waits between steps (2 × timeSpace
    /// before materials appear, timeSpace + timeTween before they are applied).
    /// </summary>
    public float timeTween = 0.5f;
    public float timeSpace = 0.8f;
    public Animator animator;
    public GameObject MainMonster;
    public GameObject[] listPosition;
    public GameObject ElementPrefab;
    public GameObject ElementHolder;
    public GameObject rareParticle;
    public GameObject normalParticle;
    public GameObject superRareParticle;
    public GameObject parks;
    public Animator aniEffectOverlimit;
    public Animator aniOverlimitImprove;
    public Image imageFade;
    public GameObject skeleton;
    public SpriteRenderer limitImage;

    public AudioSource sfx_68;
    public AudioSource sfx_69;
    public AudioSource sfx_70;
    public AudioSource sfx_75;
    public AudioSource sfx_71;
    public AudioSource sfx_86;
    public AudioSource sfx_158;

    public Camera lwfCam;
    private LWFObject bgLWF;
    private LWFObject stren_ef1_LWF;
    private LWFObject ef1_round_white_LWF;
    private LWFObject ef1_round_sevencolor_LWF;
    private LWFObject ef1_round_white_LWF_2;

    public GameObject bgGo;
    public GameObject stren_ef1_GO;
    public GameObject ef1_round_white_GO;
    public GameObject ef1_round_sevencolor_GO;
    public GameObject ef1_round_white_GO_2;

    public GameObject clickTag;

    /// <summary>
    /// Path parts are joined per effect, e.g. "LWF/" + "bg/" + "bg" gives the file "LWF/bg/bg" with
    /// texture prefix "LWF/bg/".
    /// </summary>
    private string resourcePath = "LWF/";
    private string bg = "bg/";
    private string stren_ef1 = "stren_ef1/";
    private string ef1_round_white = "ef1_round_white/";
    private string ef1_round_sevencolor = "ef1_round_sevencolor/";

    private List<GameObject> listElement = new List<GameObject>();
    private List<GameObject> listPos = new List<GameObject>();

    /// <summary>
    /// Indexed by material count minus one; each entry lists 1-based indices into listPosition,
    /// e.g. 4 materials use slots 1, 2, 4 and 5. Counts outside 1..10 fall outside this array.
    /// </summary>
    string[] segmentPos = { "3", "2,4", "2,3,4", "1,2,4,5", "1,2,3,4,5", "1,2,3,4,5,8"
                              , "1,2,3,4,5,7,9", "1,2,3,4,5,7,8,9", "1,2,3,4,5,6,7,9,10", "1,2,3,4,5,6,7,8,9,10" };
    private bool isBigStrengthen = false;
    private bool isOverlimit = false;

    private UserMonster _userMonster;
    private int indexRun;
    private GameObject cloneParticle;
    private float MonsterHeight;
    private object[] _args;
    /// <summary>
    /// -1 means no threshold was crossed, even when the overlimit level changed.
    /// </summary>
    private int overLimitType = -1;

    private List<AppData.UserMonster> _listMonsterElement = new List<AppData.UserMonster>();
    /// <summary>
    /// Four preallocated slots filled through indexRun, which BeforeShow resets to 0; the overlimit
    /// path fills three (one in OnApplyElementComplete, two in ActiveFade) and the plain path one.
    /// </summary>
    private List<Run> runList = new List<Run>(4) { null, null, null, null };

    /// <summary>
    /// Uses args[1] as the outcome string, args[3] as the new monster, args[4] as the old monster
    /// and args[6] as the material list; the whole array is kept in _args and forwarded to the
    /// result scene.
    /// </summary>
    public override void PassParams(params System.Object[] args)
    {
        _args = args;
        isOverlimit = false;
        isBigStrengthen = false;
        if (args != null && args.Length > 0)
        {
            this.UserMonster = (AppData.UserMonster)args[3];
            OnLoadMonsterImg(this.UserMonster.MasterMonster.AnimationId);
            AppData.UserMonster listOldMonster = (AppData.UserMonster)args[4];

            _listMonsterElement.Clear();
            _listMonsterElement.AddRange((List<AppData.UserMonster>)args[6]);

            string isSpecial = args[1].ToString();
            // Both great and big success share the big strengthen animation and sound.
            if (isSpecial == GameDefine.GREAT_SUCCESS_STRENGTHEN || isSpecial == GameDefine.BIG_SUCCESS_STRENGTHEN)
            {
                isBigStrengthen = true;
            }

            overLimitType = -1;
            // Any change of overlimit level sets isOverlimit, but overLimitType stays -1 unless a
            // threshold is crossed; e.g. 12 → 20 plays the overlimit sound and effect yet follows
            // the plain path and auto-switches.
            if (listOldMonster.OverLimitLevel != UserMonster.OverLimitLevel)
            {
                isOverlimit = true;
                overLimitType = CheckOverLimitRange(listOldMonster.OverLimitLevel, this.UserMonster.OverLimitLevel);
            }
        }

        // Hidden until SwitchScene finds a crossed threshold.
        clickTag.SetActive(false);
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MONSTER;
        }
    }

    protected override IEnumerator HideTransition()
    {
        yield return null;
        yield return StartCoroutine(this.FadeOut());
    }

    protected override IEnumerator ShowTransition()
    {
        yield return null;
        yield return StartCoroutine(this.FadeIn());
    }

    /// <summary>
    /// The limit image sprite loads asynchronously and is applied by OnSpriteLoaded when ready.
    /// </summary>
    public override void BeforeLoad()
    {
        base.BeforeLoad();
        _listMonsterElement.Clear();
        TextureManager.Instance.LoadResourceToSprite(SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>().StrengthenAnimLimitImage ,
            (sprite =>
            {
                OnSpriteLoaded(limitImage, sprite);
            }));
    }

    /// <summary>
    /// Stops the monster animator and schedules the skeleton alpha to go from 1 to 0 over the
    /// transition time.
    /// </summary>
    public override void BeforeHide()
    {
        base.BeforeHide();
        animator.enabled = false;

        AlphaMonsterAt(skeleton, 1f, 0f, GameDefine.TRANSITION_TIME);
    }

    /// <summary>
    /// Resets effect objects, animators and skeleton scale so the next show starts from the same
    /// state.
    /// </summary>
    public override void AfterHide()
    { 
        base.AfterHide();
        ef1_round_white_GO.SetActive(true);
        ef1_round_white_GO_2.SetActive(true);
        aniEffectOverlimit.SetTrigger("IDLE");
        aniOverlimitImprove.SetTrigger("IDLE");

        skeleton.transform.localScale = new Vector3(0.1f, 0.2f, 1f);
        destroyLWF();

        // Skeleton textures and cached data are kept only when the My Page team still uses this
        // monster; otherwise, or when My Page is not referenced, they are released.
        MypageViewModel mypageViewModel = SceneManager.Instance.GetRef(ContextEnum.SCENE_MYPAGE) as MypageViewModel;
        if(mypageViewModel != null)
        {
            if(!mypageViewModel.UiTeamView.CheckMasterMonsterInTeam(this.UserMonster))
            {
                AssetBundleManager.Instance.ClearTextureSkeleton(skeleton);
                AssetBundleManager.Instance.ClearCacheById(this.UserMonster.MasterMonster.AnimationId);
            }else
            {
                skeleton.GetComponent<SkeletonAnimation>().customShaderName = "Spine/Skeleton";
            }
        }else
        {
            AssetBundleManager.Instance.ClearTextureSkeleton(skeleton);
            AssetBundleManager.Instance.ClearCacheById(this.UserMonster.MasterMonster.AnimationId);
        }
        
        // Detaching the data asset and hiding the skeleton lets OnLoadMonsterImg assign a fresh
        // asset next time.
        skeleton.GetComponent<SkeletonAnimation>().skeletonDataAsset = null;
        skeleton.SetActive(false);
      
        if (cloneParticle != null)
        {
            GameUtil.DestroyObj(cloneParticle);
        }
        cloneParticle = null;
        parks.SetActive(false);
    }

    public override void AfterLoad()
    {
        base.AfterLoad();
    }

    /// <summary>
    /// Resets indexRun so runList slots are reused from 0, then builds material thumbnails and
    /// starts the LWF background.
    /// </summary>
    public override void BeforeShow()
    {
        base.BeforeShow();
        indexRun = 0;
        OnInitElement();
        StartCoroutine(OnShowBackground());
        MainMonster.SetActive(false);
        animator.enabled = false;
        skeleton.SetActive(true);

        parks.SetActive(false);
    }

    public override List<ContextEnum> HideModules()
    {
        return new List<ContextEnum>()
        {
            ContextEnum.MODULE_FOOTER,
            ContextEnum.MODULE_HEADER
        };
    }

    /// <summary>
    /// Waits to the end of the frame, then reuses an existing LWFObject on each effect object or
    /// adds one, so repeated shows do not stack components.
    /// </summary>
    private IEnumerator OnShowBackground()
    {
        yield return new WaitForEndOfFrame();

        if (bgGo.GetComponent<LWFObject>() == null)
        {
            bgLWF = bgGo.AddComponent<LWFObject>();
        }
        else
        {
            bgLWF = bgGo.GetComponent<LWFObject>();
        }

        if (stren_ef1_GO.GetComponent<LWFObject>() == null)
        {
            stren_ef1_LWF = stren_ef1_GO.AddComponent<LWFObject>();
        }
        else
        {
            stren_ef1_LWF = stren_ef1_GO.GetComponent<LWFObject>();
        }
        if (ef1_round_white_GO.GetComponent<LWFObject>() == null)
        {
            ef1_round_white_LWF = ef1_round_white_GO.AddComponent<LWFObject>();
        }
        else
        {
            ef1_round_white_LWF = ef1_round_white_GO.GetComponent<LWFObject>();
        }
        if (ef1_round_white_GO_2.GetComponent<LWFObject>() == null)
        {
            ef1_round_white_LWF_2 = ef1_round_white_GO_2.AddComponent<LWFObject>();
        }
        else
        {
            ef1_round_white_LWF_2 = ef1_round_white_GO_2.GetComponent<LWFObject>();
        }
        if (ef1_round_sevencolor_GO.GetComponent<LWFObject>() == null)
        {
            ef1_round_sevencolor_LWF = ef1_round_sevencolor_GO.AddComponent<LWFObject>();
        }
        else
        {
            ef1_round_sevencolor_LWF = ef1_round_sevencolor_GO.GetComponent<LWFObject>();
        }

        bgLWF.Load(resourcePath + bg + "bg", resourcePath + bg, "", 0f, 1f, 0, lwfCam);
        // The event handler is added in the load callback, where bgLWF.lwf exists.
        bgLWF.AddLoadCallback(
            delegate (LWFObject l)
            {
                bgLWF.lwf.AddEventHandler("StartAnimation", startAnimation);
            }
        );

        // Scales elements to a 640-unit reference width with a floor of 0.85: width 640 gives 1.0,
        // width 800 gives 0.8, raised to 0.85.
        float scaleRatio = 64000f / this.RectTransform.rect.width / 100;
        if (scaleRatio < 0.85f)
        {
            scaleRatio = 0.85f;
        }
        this.ElementHolder.transform.localScale = new Vector3(scaleRatio, scaleRatio, scaleRatio);
        this.aniEffectOverlimit.gameObject.transform.localScale = new Vector3(scaleRatio, scaleRatio, scaleRatio);

        // load effect LWF
        ef1_round_white_LWF.Load(resourcePath+ef1_round_white +"ef1_round_white",resourcePath+ef1_round_white,"",0f,1f,0, lwfCam);
        // The white ring is preloaded, held at frame 0 and hidden until showEfRoundWhite plays it.
        ef1_round_white_LWF.lwf.rootMovie.GotoAndStop(0);
        ef1_round_white_GO.SetActive(false);
    }

    /// <summary>
    /// Runs when the white flash finishes: fades imageFade out over 0.5 s, shows the overlimit
    /// effect at once (plus parks for the 99 threshold), and at 1.8 s swaps it for the improve
    /// animation, e.g. trigger "SHOW_30".
    /// </summary>
    private void ActiveFade()
    {
        LeanTween.alpha(imageFade.GetComponent<RectTransform>(), 0f, 0.5f);
        
        runList[indexRun++] = Run.After(0f,
        () =>
        {
            if(isOverlimit && aniEffectOverlimit.isInitialized)
                aniEffectOverlimit.SetTrigger("SHOW");
            if (overLimitType == OVERLIMIT_STONE_4)
                parks.SetActive(true);
        });

        // 1 s + 0.8 s = 1.8 s until the improve animation; SwitchScene fires 1.5 s after that, at
        // 3.3 s.
        float switchTimeScene = 0f;
        switchTimeScene += 1f;
        switchTimeScene += 0.8f;
        runList[indexRun++] = Run.After(switchTimeScene,
        () =>
        {
            if (isOverlimit)
            {
                if (aniEffectOverlimit.isInitialized)
                    aniEffectOverlimit.SetTrigger("HIDE");
                if (aniOverlimitImprove.isInitialized)
                    aniOverlimitImprove.SetTrigger("SHOW_" + overLimitType.ToString());
            }
        });
        StartCoroutine(SwitchScene(switchTimeScene + 1.5f));

    }

    /// <summary>
    /// Background event handler: hides the three circle movies and registers "showChar", which
    /// starts the monster sequence.
    /// </summary>
    private void startAnimation(LWF.Movie m, LWF.Button b)
    {
        if (m.SearchMovieInstance("mcCir", true) != null)
            m.SearchMovieInstance("mcCir", true).SetVisible(false);
        if (m.SearchMovieInstance("mcCirWhite", true) != null)
            m.SearchMovieInstance("mcCirWhite", true).SetVisible(false);
        if (m.SearchMovieInstance("mcYellow", true) != null)
            m.SearchMovieInstance("mcYellow", true).SetVisible(false);

        bgLWF.lwf.SetEventHandler("showChar", delegate (LWF.Movie movie, LWF.Button button)
        {
            OnShowMonster();
        });
    }

    /// <summary>
    /// Loads the strengthen effect, plus the seven-colour ring when isbig, then jumps the
    /// background to its "showEffect" label.
    /// </summary>
    private void showEffect(bool isbig = false)
    {
        stren_ef1_LWF.Load(resourcePath + stren_ef1 + "stren_ef1", resourcePath + stren_ef1, "", 0f, 1f, 0);
        stren_ef1_LWF.AddLoadCallback(
            delegate (LWFObject l)
            {
                stren_ef1_LWF.lwf.AddEventHandler("showEfRoundWhite", showEfRoundWhite);
            }
        );
        // Checks each time the root movie is handled; on its last frame it stops it and schedules
        // the scene switch 1 s later.
        stren_ef1_LWF.lwf.AddMovieEventHandler(stren_ef1_LWF.lwf.rootMovie.name, null, null, null, delegate (LWF.Movie movie)
        {
            if (stren_ef1_LWF.lwf.rootMovie.currentFrame == stren_ef1_LWF.lwf.rootMovie.totalFrames)
            {
                // Clearing isAlive makes the stop and switch happen only once.
                if (stren_ef1_LWF.isAlive)
                {
                    stren_ef1_LWF.lwf.rootMovie.Stop();
                    stren_ef1_LWF.isAlive = false;
                    StartCoroutine(SwitchScene(1f));
                }
            }
            return;
        }, null, null);

        // button bigstrengthen
        if (isbig)
        {
            ef1_round_sevencolor_LWF.Load(resourcePath + ef1_round_sevencolor + "ef1_round_sevencolor", resourcePath + ef1_round_sevencolor, "", 0f, 1f, 0);
            ef1_round_sevencolor_LWF.lwf.AddMovieEventHandler(ef1_round_sevencolor_LWF.lwf.rootMovie.name, null, null, null, delegate (LWF.Movie movie)
            {
                if (ef1_round_sevencolor_LWF.lwf.rootMovie.currentFrame == ef1_round_sevencolor_LWF.lwf.rootMovie.totalFrames)
                {
                    if (ef1_round_sevencolor_LWF.isAlive)
                    {
                        ef1_round_sevencolor_LWF.lwf.rootMovie.Stop();
                        ef1_round_sevencolor_LWF.isAlive = false;
                    }
                }
                return;
            }, null, null);
        }

        bgLWF.lwf.rootMovie.GotoAndPlay("showEffect");

    }
    /// <summary>
    /// Event from the strengthen effect: plays the preloaded white ring from frame 13 and makes it
    /// visible.
    /// </summary>
    private void showEfRoundWhite(LWF.Movie m, LWF.Button b)
    {
        if (ef1_round_white_LWF != null)
        {
            ef1_round_white_LWF.lwf.rootMovie.GotoAndPlay(13);
            ef1_round_white_GO.SetActive(true);
        }
    }
    /// <summary>
    /// Clears the LWF loader, destroys all five LWF components, then drops the LWF resource cache
    /// and unused assets.
    /// </summary>
    private void destroyLWF()
    {
        LWFObject.SetLoader(null, null, null);
        UnityEngine.Object.DestroyObject(bgLWF);
        UnityEngine.Object.DestroyObject(stren_ef1_LWF);
        if (ef1_round_white_LWF_2 != null)
        {
            UnityEngine.Object.DestroyObject(ef1_round_white_LWF_2);
        }
        if (ef1_round_white_LWF != null)
        {
            UnityEngine.Object.DestroyObject(ef1_round_white_LWF);
        }
        UnityEngine.Object.DestroyObject(ef1_round_sevencolor_LWF);
        LWF.UnityRenderer.ResourceCache.SharedInstance().UnloadAll();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// After the delay, a crossed threshold shows clickTag and waits for OnSwitchScene; otherwise
    /// it switches straight to the result scene with the original arguments.
    /// </summary>
    private IEnumerator SwitchScene(float delayTime = 1.0f)
    {
        yield return new WaitForSeconds(delayTime);
        if (overLimitType != -1)
        {
            clickTag.SetActive(true);
        }
        else
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_STRENGTHEN_RESULT, _args);
        }
    }

    /// <summary>
    /// Moves to the result scene with the arguments PassParams received.
    /// </summary>
    public void OnSwitchScene()
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_STRENGTHEN_RESULT, _args);
    }

    /// <summary>
    /// Places one thumbnail per material at its segmentPos slot, starting 450 units above the slot
    /// for the first five and 450 below for the rest. For 6 materials the slots are 1, 2, 3, 4, 5,
    /// 8, and the sixth starts below slot 8.
    /// </summary>
    private void OnInitElement()
    {
        listElement.Clear();
        listPos.Clear();
        int size = _listMonsterElement.Count;
        // An empty material list gives index -1 here.
        string listPosAnim = segmentPos[size-1];
        var arrPos = listPosAnim.Split(',');
        for (int i = 0; i < size; i++)
        {
            GameObject posele = listPosition[Convert.ToInt16(arrPos[i]) - 1];
            GameObject ele = GameObject.Instantiate(ElementPrefab);
            ele.GetComponent<MonsterElement>().ThumbId = _listMonsterElement[i].ThumbnailImageId;
            ele.transform.SetParent(ElementHolder.transform);
            ele.transform.localPosition = new Vector3(posele.transform.localPosition.x, (i < 5) ? posele.transform.localPosition.y + 450f : posele.transform.localPosition.y - 450f, -3f);
            ele.transform.localScale = new Vector3(1f, 1f, 1f);
            ele.SetActive(true);

            listElement.Add(ele);
            listPos.Add(posele);
        }
    }

    /// <summary>
    /// Starts the chain: monster appears now, materials fly in after 2 × timeSpace (1.6 s by
    /// default), are applied timeSpace + timeTween later (1.3 s), and the strengthen step follows
    /// after timeTween (0.5 s).
    /// </summary>
    private void OnShowMonster()
    {
        MainMonster.SetActive(true);
        animator.enabled = true;
        animator.SetTrigger("SHOW");
        PlaySFX(sfx_68);
        StartCoroutine(OnShowMonsterComplete());
    }

    private IEnumerator OnShowMonsterComplete()
    {
        yield return new WaitForSeconds(timeSpace*2);
        PlaySFX(sfx_69);
        OnShowElement();
    }

    private void OnShowElement()
    {
        for (int i = 0; i < listElement.Count; i++)
        {
            OnElementShow(listElement[i], listPos[i]);
        }
        StartCoroutine(OnShowElementComplete());
    }

    private IEnumerator OnShowElementComplete()
    {
        yield return new WaitForSeconds(timeSpace + timeTween);
        OnApplyElement();
        PlaySFX(sfx_70);
    }

    private void OnApplyElement()
    {
        foreach (var ele in listElement)
        {
            ele.GetComponent<MonsterElement>().OnApplyTint();
            OnElementApply(ele);
        }
        StartCoroutine(OnApplyElementComplete());
    }

    private IEnumerator OnApplyElementComplete()
    {
        // Waits for the apply tweens to finish before triggering the strengthen animation.
        yield return new WaitForSeconds(timeTween);
        animator.SetTrigger((isBigStrengthen) ? "BIG_STRENGTHEN" : "NORMAL_STRENGTHEN");
        // Plain path: effect LWF, then the overlimit effect 0.2 s later if the level changed
        // without crossing a threshold.
        if (overLimitType == -1)
        {
            showEffect(isBigStrengthen);
            runList[indexRun++] = Run.After(0.2f,
            () =>
            {
                if (isOverlimit
                && aniEffectOverlimit.isInitialized)
                {
                    aniEffectOverlimit.SetTrigger("SHOW");
                }
            });
            skeleton.GetComponent<MeshRenderer>().sortingOrder = OVERLIMIT_STONE_1;
        }
        else
        {
            // Overlimit path: the skeleton goes to sorting order 0 and a second white ring plays
            // from frame 15 once loaded.
            skeleton.GetComponent<MeshRenderer>().sortingOrder = 0;
            ef1_round_white_LWF_2.Load(resourcePath + "ef1_round_white/ef1_round_white", resourcePath + "ef1_round_white/", "", 0f, 1f, 0);
            ef1_round_white_LWF_2.AddLoadCallback(
                delegate (LWFObject l)
                {
                    ef1_round_white_LWF_2.lwf.rootMovie.GotoAndPlay(15);
                    ef1_round_white_GO_2.SetActive(true);
                }
            );

            float timeDelayWhiteImg = 0.7f;
            // 10 uses the normal particle, 99 the super rare one, 30 and 60 the rare one.
            if (overLimitType == OVERLIMIT_STONE_1)
            {
                cloneParticle = Instantiate(normalParticle);
            }
            else if(overLimitType == OVERLIMIT_STONE_4)
            {
                cloneParticle = Instantiate(superRareParticle);
            }
            else
            {
                cloneParticle = Instantiate(rareParticle);
            }
            if (cloneParticle != null)
            {
                cloneParticle.transform.SetParent(this.transform);
                cloneParticle.transform.localScale = Vector3.one;
                float posParticle;
                Spine.Skeleton skele = skeleton.GetComponent<SkeletonAnimation>().Skeleton;
                if (skele != null)
                {
                    // Particle sits at a third of 85% of the skeleton height: height 600 gives
                    // 510, then 170. Without a skeleton, the last computed height is reused.
                    MonsterHeight = skele.Data.Height * 0.85f;
                }
                posParticle = MonsterHeight / 3;
                cloneParticle.transform.localPosition = new Vector3(0, posParticle, 0);
                cloneParticle.SetActive(true);
            }
            runList[indexRun++] = Run.After(0.6f, 
                () => 
                {
                    // After 0.6 s the fade image is shown and held at full alpha (from 1 to 1) for
                    // 0.7 s, then ActiveFade starts.
                    LeanTween.alpha(imageFade.GetComponent<RectTransform>(), (timeDelayWhiteImg==0) ? 0 : 1f, timeDelayWhiteImg).setFrom(1).setOnComplete(ActiveFade);
                    imageFade.gameObject.SetActive(true);
                });
        }

        OnPlaySound();

        // Materials have been pulled into the monster by now, so their objects are destroyed and
        // the list emptied.
        foreach (GameObject listEle in listElement)
        {
            Destroy(listEle);
        }
        listElement.Clear();
    }

    /// <summary>
    /// Any overlimit level change plays sfx_158; otherwise big or normal strengthen picks sfx_75 or
    /// sfx_71.
    /// </summary>
    private void OnPlaySound()
    {
        if (!isOverlimit)
        {
            if (isBigStrengthen)
            {
                PlaySFX(sfx_75);
            }
            else
            {
                PlaySFX(sfx_71);
            }
        }
        else
        {
            PlaySFX(sfx_158);
        }
    }

    private void OnElementShow(GameObject go, GameObject target)
    {
        // The two-component vector sets the target z to 0; easeOutBack overshoots slightly before
        // settling on the slot.
        LeanTween.moveLocal(go, new Vector3(target.transform.localPosition.x, target.transform.localPosition.y), timeTween).setEase(LeanTweenType.easeOutBack);
    }

    private void OnElementApply(GameObject go)
    {
        // Pulls each material to 100 units above the monster's position with an ease that backs
        // off first.
        LeanTween.moveLocal(go, new Vector3(MainMonster.transform.localPosition.x, MainMonster.transform.localPosition.y + 100), timeTween).setEase(LeanTweenType.easeInBack);
    }

    public UserMonster UserMonster
    {
        get
        {
            return _userMonster;
        }
        // Setting the monster also starts loading its skeleton.
        set
        {
            _userMonster = value;
            OnLoadMonsterImg(UserMonster.MasterMonster.AnimationId);
        }
    }

    /// <summary>
    /// Loads the skeleton asynchronously and returns without change if the asset or component is
    /// missing; otherwise it resets it, sets full alpha, clears the "customshadow" attachment, sets
    /// the shader and fixes the monster scale.
    /// </summary>
    private void OnLoadMonsterImg(string id)
    {
        AssetBundleManager.Instance.LoadSkeleton(id, delegate (SkeletonDataAsset skeletonAsset)
        {
            var spineAnim = skeleton.GetComponent<SkeletonAnimation>();
            if (skeletonAsset == null || spineAnim == null)
            {
                return;
            }

            spineAnim.skeletonDataAsset = skeletonAsset;
            spineAnim.Reset();
            spineAnim.Skeleton.A = 1f;
            var slot = spineAnim.Skeleton.FindSlot("customshadow");
            if (slot != null)
            {
                slot.Attachment = null;
            }
            spineAnim.customShaderName = "Spine/Skeleton";
            CheckScaleMonster();

        }, true);
    }

    private void CheckScaleMonster()
    {
        MainMonster.transform.localScale = new Vector3(77f, 77f, 77f);
    }

    /// <summary>
    /// Does nothing unless the renderer is enabled and a skeleton asset is assigned; the alpha is
    /// written to the skeleton in the tween's completion callback.
    /// </summary>
    private void AlphaMonsterAt(GameObject go, float from, float to, float time)
    {
        MeshRenderer mesh = go.GetComponent<MeshRenderer>();
        SkeletonAnimation skeleton = go.GetComponent<SkeletonAnimation>();
        if (mesh.enabled && skeleton.skeletonDataAsset != null)
        {
            LeanTween.value(go, from, to, time).setOnComplete((newVal) =>
            {
                float val = Convert.ToSingle(newVal);
                skeleton.skeleton.A = val;
            });
        }
    }

    /// <summary>
    /// Null sources are skipped; ducking is off by default.
    /// </summary>
    private void PlaySFX(AudioSource audioSource, bool isDucking = false, float value = 0.5f)
    {
        if (audioSource != null)
        {
            SoundManager._Instance.PlayWithDucking(audioSource, isDucking, value);
        }
    }

    /// <summary>
    /// Aborts any Run callbacks still pending so none fires after the scene is destroyed.
    /// </summary>
    public override void ForceDestroyScene()
    {
        base.ForceDestroyScene();
        foreach (Run item in runList)
        {
            if (item != null)
            {
                item.Abort();
            }
        }
    }

    /// <summary>
    /// Returns the highest threshold crossed from below: 5 → 35 gives 30, 95 → 100 gives 99, and 12
    /// → 20 or any decrease gives -1.
    /// </summary>
    private int CheckOverLimitRange(int oldOverLimit , int newOverLimit)
    {
        if (oldOverLimit < OVERLIMIT_STONE_4 && newOverLimit >= OVERLIMIT_STONE_4)
            return OVERLIMIT_STONE_4;
        if (oldOverLimit < OVERLIMIT_STONE_3 && newOverLimit >= OVERLIMIT_STONE_3)
            return OVERLIMIT_STONE_3;
        if (oldOverLimit < OVERLIMIT_STONE_2 && newOverLimit >= OVERLIMIT_STONE_2)
            return OVERLIMIT_STONE_2;
        if (oldOverLimit < OVERLIMIT_STONE_1 && newOverLimit >= OVERLIMIT_STONE_1)
            return OVERLIMIT_STONE_1;
        return -1;
    }
    public void OnSpriteLoaded(SpriteRenderer Target, Sprite sprite)
    {
        if (Target != null)
        {
            // White color clears any tint so the sprite shows its own colours.
            Target.color = Color.white;
            Target.sprite = sprite;
        }
    }
}
