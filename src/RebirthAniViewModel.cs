/*
 * Plays a rebirth sequence in which material icons fly in around a monster, merge into it, and
 * layered LWF effect movies play before a confirm step is offered. PassParams stores the arguments
 * and starts loading the Spine skeleton. BeforeShow lays out the icons and loads the effect
 * movies. After that, LWF events and chained coroutines drive each stage. PassParams must run
 * before BeforeShow, because the layout reads the material list that PassParams fills. AfterHide
 * tears down the LWF objects and, unless the monster is in a Mypage team, releases its skeleton
 * textures and cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

[BasicView]
public class RebirthAniViewModel : SceneContext
{
    public Animator animator;
    public GameObject MainMonster;
    public GameObject[] listPosition;
    public Sprite[] listMaterial;
    public GameObject ElementPrefab;
    public GameObject ElementHolder;
    public GameObject skeleton;

    public Camera lwfCam;

    /// <summary>
    /// Each of these holds the LWFObject found or added on the matching GameObject below, and
    /// destroyLWF destroys all six on hide.
    /// </summary>
    private LWFObject bgLWF;
    private LWFObject rebi_ef1_LWF;
    private LWFObject ef1_round_white_2_LWF;
    private LWFObject ef1_round_white_LWF;
    private LWFObject ef1_round_green_up_LWF;
    private LWFObject ef1_round_yellow_3_LWF;

    public GameObject bgGo;
    public GameObject rebi_ef1_GO;
    public GameObject ef1_round_white_2_GO;
    public GameObject ef1_round_white_GO;
    public GameObject ef1_round_green_up_GO;
    public GameObject ef1_round_yellow_3_GO;

    public GameObject clickTag;
    
    private AppData.UserMonster _userMonster;
    private AppData.UserMonster _newUserMonster;
    
    public AudioSource sfx_68;
    public AudioSource sfx_77;
    public AudioSource sfx_78;
    public AudioSource sfx_79;
    public AudioSource sfx_75;
    /// <summary>
    /// The whole argument array is kept so that OnSwitchScene can forward it unchanged to the
    /// confirm scene.
    /// </summary>
    private object[] _args;
    
    /// <summary>
    /// With these defaults the chain waits 0.8s after the monster shows, 1.3s after the icons fly
    /// in, 0.5s after they merge, and 0.6s before the completion trigger.
    /// </summary>
    public float timeTween = 0.5f;
    public float timeSpace = 0.8f;
    public float timeCap = 0.1f;

    /// <summary>
    /// These two lists are index-aligned: entry i of listPos is the slot that icon i of listElement
    /// flies to in OnElementShow.
    /// </summary>
    private List<GameObject> listElement = new List<GameObject>();
    private List<GameObject> listPos = new List<GameObject>();

    /// <summary>
    /// Entry n-1 gives the 1-based listPosition slots for n materials. For example, 3 materials use
    /// "3,2,4", which maps to listPosition[2], [1] and [3] in order.
    /// </summary>
    private string[] segmentPos = {"3","2,4","3,2,4","2,4,1,5","3,2,4,1,5", "1,2,3,4,5,8","1,2,3,4,5,7,9", "1,2,3,4,5,7,8,9", "1,2,3,4,5,6,7,9,10","1,2,3,4,5,6,7,8,9,10"};
    
    private string resourcePath = "LWF/";
    private string bg = "bg/";
    private string rebi_ef1 = "rebi_ef1/";
    private string ef1_round_white_2 = "ef1_round_white_2/";
    private string ef1_round_white = "ef1_round_white/";
    private string ef1_round_green_up = "ef1_round_green_up/";
    private string ef1_round_yellow_3 = "ef1_round_yellow_3/";
    
    /// <summary>
    /// Holds the materials taken from the arguments, with one icon created per entry.
    /// </summary>
    List < AppData.DataMaterial > _listMonsterElement = new List<AppData.DataMaterial>();
    
    /// <summary>
    /// args[2] must be a UserMonster and args[5] a List of DataMaterial. The list is cleared first
    /// so that repeated calls replace it rather than append to it. clickTag is hidden even when no
    /// arguments are passed.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        _args = args;
        if (args != null && args.Length > 0)
        {
            UserMonster = (AppData.UserMonster)args[2];
            OnLoadMonsterImg(UserMonster.MasterMonster.AnimationId);
            _listMonsterElement.Clear();
            _listMonsterElement.AddRange((List<AppData.DataMaterial>)args[5]);
        }
        clickTag.SetActive(false);
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.MONSTER; }
    }
    
    protected override IEnumerator HideTransition()
    {
        yield return null;
        yield return StartCoroutine(FadeOut());
    }

    protected override IEnumerator ShowTransition()
    {
        yield return null;
        yield return StartCoroutine(FadeIn());
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();
    }

    public override void AfterLoad()
    {
        base.AfterLoad();
    }

    /// <summary>
    /// The monster stays hidden with its animator off until the background LWF fires showChar. The
    /// icons are created before the effect movies start loading.
    /// </summary>
    public override void BeforeShow()
    {
        base.BeforeShow();
        MainMonster.SetActive(false);
        animator.enabled = false;
        OnInitElement();
        StartCoroutine(OnShowBackground());
        skeleton.SetActive(true);
    }
    
    public override void BeforeHide()
    {
        base.BeforeHide();
        animator.enabled = false;
        // This fades the skeleton only when its mesh is enabled and skeleton data is loaded.
        AlphaMonsterAt(skeleton, 1, 0, GameDefine.TRANSITION_TIME);
    }

    public override void AfterHide()
    {
        base.AfterHide();
        skeleton.transform.localScale = new Vector3(0.1f, 0.2f, 1);
        destroyLWF();
        var viewModel = SceneManager.Instance.GetRef(ContextEnum.SCENE_MYPAGE) as MypageViewModel;
        // If the monster is still used in a Mypage team, its assets are kept and only the shader
        // is restored. Otherwise, or when Mypage has no view model, the textures and the cache
        // entry for its animation id are released.
        if (viewModel != null)
        {
            if (!viewModel.UiTeamView.CheckMasterMonsterInTeam(UserMonster))
            {
                AssetBundleManager.Instance.ClearTextureSkeleton(skeleton);
                AssetBundleManager.Instance.ClearCacheById(UserMonster.MasterMonster.AnimationId);
            }
            else
            {
                skeleton.GetComponent<SkeletonAnimation>().customShaderName =  "Spine/Skeleton";
            }

        }
        else
        {
            AssetBundleManager.Instance.ClearTextureSkeleton(skeleton);
            AssetBundleManager.Instance.ClearCacheById(UserMonster.MasterMonster.AnimationId);
        }

        // The data asset is cleared after either branch, so the next PassParams load assigns fresh
        // data.
        var mskel = skeleton.GetComponent<SkeletonAnimation>();
        mskel.skeletonDataAsset = null;
        skeleton.SetActive(false);
    }
    
          public override List<ContextEnum> HideModules()
        {
          return (new List<ContextEnum>()
          {
           ContextEnum.MODULE_FOOTER,
           ContextEnum.MODULE_HEADER
          });
        }
    
    /// <summary>
    /// This waits one frame, then gets an LWFObject for each effect GameObject. It reuses an
    /// existing component rather than adding another, so repeated shows do not stack components.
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

        if (rebi_ef1_GO.GetComponent<LWFObject>() == null)
        {
            rebi_ef1_LWF = rebi_ef1_GO.AddComponent<LWFObject>();
        }
        else
        {
            rebi_ef1_LWF = rebi_ef1_GO.GetComponent<LWFObject>();
        }

        if (ef1_round_white_GO.GetComponent<LWFObject>() == null)
        {
            ef1_round_white_LWF = ef1_round_white_GO.AddComponent<LWFObject>();
        }
        else
        {
            ef1_round_white_LWF = ef1_round_white_GO.GetComponent<LWFObject>();
        }

        if (ef1_round_white_2_GO.GetComponent<LWFObject>() == null)
        {
            ef1_round_white_2_LWF = ef1_round_white_2_GO.AddComponent<LWFObject>();
        }
        else
        {
            ef1_round_white_2_LWF = ef1_round_white_2_GO.GetComponent<LWFObject>();
        }

        if (ef1_round_green_up_GO.GetComponent<LWFObject>() == null)
        {
            ef1_round_green_up_LWF = ef1_round_green_up_GO.AddComponent<LWFObject>();
        }
        else
        {
            ef1_round_green_up_LWF = ef1_round_green_up_GO.GetComponent<LWFObject>();
        }

        if (ef1_round_yellow_3_GO.GetComponent<LWFObject>() == null)
        {
            ef1_round_yellow_3_LWF = ef1_round_yellow_3_GO.AddComponent<LWFObject>();
        }
        else
        {
            ef1_round_yellow_3_LWF = ef1_round_yellow_3_GO.GetComponent<LWFObject>();
        }

        bgLWF.Load(resourcePath + bg + "bg", resourcePath + bg, lwfCam:lwfCam);
        // StartAnimation is hooked up only after the background has loaded, because the handler is
        // registered on its lwf instance.
        bgLWF.AddLoadCallback((l =>
        {
            bgLWF.lwf.AddEventHandler("StartAnimation", this.startAnimation);
        }));

        rebi_ef1_LWF.Load(resourcePath + rebi_ef1 + "rebi_ef1", resourcePath + rebi_ef1, lwfCam:lwfCam);
        // Each effect clip is parked on frame 0 and hidden until an event or a showEffect call
        // starts it.
        rebi_ef1_LWF.lwf.rootMovie.GotoAndStop(0);
        rebi_ef1_GO.SetActive(false);
        // Events fired by the rebi_ef1 movie start the four round effect clips.
        rebi_ef1_LWF.AddLoadCallback(l =>
        {
            rebi_ef1_LWF.lwf.AddEventHandler("showEfRoundWhite2",showEfRoundWhite2);
            rebi_ef1_LWF.lwf.AddEventHandler("showEfRoundGreenUp",showEfRoundGreenUp);
            rebi_ef1_LWF.lwf.AddEventHandler("showEfRoundWhite",showEfRoundWhite);
            rebi_ef1_LWF.lwf.AddEventHandler("showEfRoundYellow3",showEfRoundYellow3);
        });

        // The icon holder scale comes from the screen rect width and has a floor of 0.85. For
        // example, a width of 640 gives 64000/640/100 = 1.0, while a width of 800 gives 0.8, which
        // is clamped to 0.85.
        var size = 64000f / RectTransform.rect.width / 100f;
        var scaleRatio = size < 0.85f ? 0.85f : size;
        
        ElementHolder.transform.localScale = new Vector3(scaleRatio,scaleRatio,scaleRatio);
        
        // This per-frame handler splits rebi_ef1 into two parts: showEffect1 plays from frame 1
        // and is reset and hidden at frame 11, and showEffect2 plays from frame 12 to the end.
        rebi_ef1_LWF.lwf.AddMovieEventHandler(rebi_ef1_LWF.lwf.rootMovie.name, null, null, null,
            delegate(LWF.Movie movie)
            {
                if (rebi_ef1_LWF.lwf.rootMovie.currentFrame == 11)
                {
                    rebi_ef1_LWF.lwf.rootMovie.GotoAndStop(0);
                    rebi_ef1_GO.SetActive(false);
                }

                // isAlive is set to false on the last frame, so SwitchScene starts only once even
                // if the end frame is seen again.
                if (rebi_ef1_LWF.lwf.rootMovie.currentFrame == rebi_ef1_LWF.lwf.rootMovie.totalFrames &&
                    rebi_ef1_LWF.isAlive)
                {
                    rebi_ef1_LWF.lwf.rootMovie.Stop();
                    rebi_ef1_LWF.isAlive = false;
                    StartCoroutine(SwitchScene());
                }
            }, null, null);

        ef1_round_white_2_LWF.Load(resourcePath + ef1_round_white_2 + "ef1_round_white_2", resourcePath + ef1_round_white_2, lwfCam:lwfCam);
        ef1_round_white_2_LWF.lwf.rootMovie.GotoAndStop(0);
        ef1_round_white_2_GO.SetActive(false);
        
        ef1_round_green_up_LWF.Load(resourcePath + ef1_round_green_up + "ef1_round_green_up", resourcePath + ef1_round_green_up, lwfCam:lwfCam);
        ef1_round_green_up_LWF.lwf.rootMovie.GotoAndStop(0);
        ef1_round_green_up_GO.SetActive(false);
        
        ef1_round_white_LWF.Load(resourcePath + ef1_round_white + "ef1_round_white", resourcePath + ef1_round_white, lwfCam:lwfCam);
        ef1_round_white_LWF.lwf.rootMovie.GotoAndStop(0);
        ef1_round_white_GO.SetActive(false);
        
        ef1_round_yellow_3_LWF.Load(resourcePath + ef1_round_yellow_3 + "ef1_round_yellow_3", resourcePath + ef1_round_yellow_3, lwfCam:lwfCam);
        ef1_round_yellow_3_LWF.lwf.rootMovie.GotoAndStop(0);
        ef1_round_yellow_3_GO.SetActive(false);
    }

    /// <summary>
    /// Handles the background's StartAnimation event. It hides the three circle sub-movies if
    /// present, then registers showChar, which starts the monster reveal chain.
    /// </summary>
    private void startAnimation(LWF.Movie m, LWF.Button b)
    {

        if (m.SearchMovieInstance("mcCir", true) !=null)
        {
            m.SearchMovieInstance("mcCir", true).SetVisible(false);
        }
        
        if (m.SearchMovieInstance("mcCirWhite", true) != null)
        {
            m.SearchMovieInstance("mcCirWhite", true).SetVisible(false);
        }

        if (m.SearchMovieInstance("mcYellow", true) != null)
        {
            m.SearchMovieInstance("mcYellow", true).SetVisible(false);
        }
        
        bgLWF.lwf.SetEventHandler("showChar", delegate(LWF.Movie movie, LWF.Button button)
        {
            OnShowMonster();
        });
    }

    /// <summary>
    /// Each round-effect handler jumps its clip to a start frame, plays it, and shows its
    /// GameObject.
    /// </summary>
    private void showEfRoundWhite2(LWF.Movie m, LWF.Button b)
    {
        ef1_round_white_2_LWF.lwf.rootMovie.GotoAndPlay(1);
        ef1_round_white_2_GO.SetActive(true);
    }
    
    private void showEfRoundGreenUp(LWF.Movie m, LWF.Button b)
    {
        ef1_round_green_up_LWF.lwf.rootMovie.GotoAndPlay(1);
        ef1_round_green_up_GO.SetActive(true);
    }
    
    private void showEfRoundWhite(LWF.Movie m, LWF.Button b)
    {
        ef1_round_white_LWF.lwf.rootMovie.GotoAndPlay(13);
        ef1_round_white_GO.SetActive(true);
    }
    
    private void showEfRoundYellow3(LWF.Movie m, LWF.Button b)
    {
        ef1_round_yellow_3_LWF.lwf.rootMovie.GotoAndPlay(1);
        ef1_round_yellow_3_GO.SetActive(true);
    }
    
    /// <summary>
    /// This is the first part of rebi_ef1, which the frame handler stops at frame 11.
    /// </summary>
    private void showEffect1()
    {
        rebi_ef1_LWF.lwf.rootMovie.GotoAndPlay(1);
        rebi_ef1_GO.SetActive(true);
    }
    
    /// <summary>
    /// This is the second part of rebi_ef1, from frame 12 to the end. Reaching the end frame starts
    /// SwitchScene.
    /// </summary>
    private void showEffect2()
    {
        rebi_ef1_GO.SetActive(true);
        rebi_ef1_LWF.lwf.rootMovie.GotoAndPlay(12);
    }
    
    /// <summary>
    /// Clears the LWF loader, destroys the six LWFObject components, then empties the LWF resource
    /// cache and unloads unused assets.
    /// </summary>
    private void destroyLWF() 
    { 
        LWFObject.SetLoader(null, null, null);

        DestroyObject(bgLWF);
        DestroyObject(rebi_ef1_LWF);
        DestroyObject(ef1_round_white_2_LWF);
        DestroyObject(ef1_round_white_LWF);
        DestroyObject(ef1_round_green_up_LWF);
        DestroyObject(ef1_round_yellow_3_LWF);

        LWF.UnityRenderer.ResourceCache.SharedInstance().UnloadAll();
        Resources.UnloadUnusedAssets();
    }
    /// <summary>
    /// After a one-second delay this reveals clickTag, the only step here that ends the effect
    /// sequence.
    /// </summary>
    private IEnumerator SwitchScene()
    {
        yield return new WaitForSeconds(1);
        clickTag.SetActive(true);
    }

    /// <summary>
    /// Switches to the rebirth confirm scene with the same arguments this scene received.
    /// </summary>
    public void OnSwitchScene()
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_REBIRTH_CONFIRM, _args);
    }
    
    /// <summary>
    /// The material count must be between 1 and 10, because the layout string is read at count - 1
    /// and its slot list is read per index.
    /// </summary>
    private void OnInitElement()
    {
        listElement.Clear();
        listPos.Clear();

        var count = _listMonsterElement.Count;
        var segments = segmentPos[count - 1];
        var positions = segments.Split(',');
        for (var i = 0; i < count; i++)
        {
            var position = listPosition[int.Parse(positions[i]) - 1];
            var ele = Instantiate(ElementPrefab);
            // Material ids are treated as 1-based indices into listMaterial, so id "4" uses
            // listMaterial[3].
            ele.GetComponent<MonsterElement>().SpriteThumb = listMaterial[int.Parse(_listMonsterElement[i].MasterMaterialId) - 1];
            ele.transform.SetParent(ElementHolder.transform);
            // Icons start 450 units away from their slot: the first five start above it, and the
            // rest start below it. OnElementShow later tweens them onto the slot.
            ele.transform.localPosition = new Vector3(position.transform.localPosition.x, i < 5 ? position.transform.localPosition.y + 450 : position.transform.localPosition.y -450 , -3);
            ele.transform.localScale = new Vector3(1, 1, 1);
            ele.SetActive(true);
            listElement.Add(ele);
            listPos.Add(position);
        }
    }

    /// <summary>
    /// This starts the timed chain: show monster, fly icons in, merge icons, evolution trigger,
    /// then completion.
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
        yield return new WaitForSeconds(timeSpace);
        StartCoroutine(OnShowElement());
    }

    /// <summary>
    /// All icons start their fly-in tweens in the same frame, and one sound plays for the whole
    /// group.
    /// </summary>
    private IEnumerator OnShowElement()
    {
        yield return new WaitForEndOfFrame();
        PlaySFX(sfx_77);
        for (var i = 0; i < listElement.Count; i++)
        {
            OnElementShow(listElement[i], listPos[i]);
        }
        StartCoroutine(OnShowElementComplete());
    }

    private IEnumerator OnShowElementComplete()
    {
        yield return new WaitForSeconds(timeSpace + timeTween);
        PlaySFX(sfx_78);
        StartCoroutine(OnApplyElement());
    }

    /// <summary>
    /// Each icon is tinted and tweened into the monster. The effect and evolution trigger wait
    /// timeTween, which is the length of that tween.
    /// </summary>
    private IEnumerator OnApplyElement()
    {
        foreach (var ele in listElement)
        {
            ele.GetComponent<MonsterElement>().OnApplyTint();
            OnElementApply(ele);
        }
        yield return new WaitForSeconds(timeTween);
        showEffect1();
        PlaySFX(sfx_79);
        animator.SetTrigger("APPLY_EVOLUTION");
        StartCoroutine(OnApplyElementComplete());
    }

    /// <summary>
    /// listElement is cleared here because OnElementApply has already destroyed its GameObjects.
    /// </summary>
    private IEnumerator OnApplyElementComplete()
    {
        yield return new WaitForSeconds(timeTween + timeCap);
        animator.SetTrigger("EVOLUTION_COMPLETE");
        PlaySFX(sfx_75);
        showEffect2();
        listElement.Clear();
    }

    private void OnElementShow(GameObject go, GameObject target)
    {
        LeanTween.moveLocal(go,
                new Vector3(target.transform.localPosition.x, target.transform.localPosition.y),
                timeTween)
            .setEase(LeanTweenType.easeOutBack);
    }

    /// <summary>
    /// Moves the icon to 100 units above MainMonster and destroys it when the tween completes.
    /// </summary>
    private void OnElementApply(GameObject go)
    {
        LeanTween.moveLocal(go,
                new Vector3(MainMonster.transform.localPosition.x, MainMonster.transform.localPosition.y + 100),
                timeTween)
            .setEase(LeanTweenType.easeInBack)
            .setOnComplete(
                newVal => { Destroy(go); });
    }

    public AppData.UserMonster UserMonster
    {
        get => _userMonster;
        set
        {
            _userMonster = value;
        }
    }
    /// <summary>
    /// When the skeleton asset arrives, this assigns it, resets the animation, makes it fully
    /// opaque, removes any customshadow attachment, sets the shader and rescales MainMonster.
    /// </summary>
    private void OnLoadMonsterImg(string id)
    {
        AssetBundleManager.Instance.LoadSkeleton(id, skeletonAsset =>
        {
            var spineAnimation = skeleton.GetComponent<SkeletonAnimation>();
            spineAnimation.skeletonDataAsset = skeletonAsset;
            spineAnimation.Reset();
            spineAnimation.Skeleton.A = 1.0f;
            var shadow = spineAnimation.Skeleton.FindSlot("customshadow");
            if (shadow != null)
            {
                shadow.Attachment = null;
            }

            spineAnimation.customShaderName = "Spine/Skeleton";

            CheckScaleMonster();
        }, true);
    }
    
    /// <summary>
    /// MainMonster gets a fixed uniform scale of 77, whatever monster is loaded.
    /// </summary>
    private void CheckScaleMonster()
    {
        var s = 77f;
        MainMonster.transform.localScale = new Vector3(s, s, s);
    }
    
    private void AlphaMonsterAt(GameObject go, float from, float to, float time)
    {
        var mesh = go.GetComponent<MeshRenderer>();
        var skeleton = go.GetComponent<SkeletonAnimation>();
        if(mesh.enabled && skeleton.skeletonDataAsset != null)
            LeanTween.value(go,from, to, time)
                .setOnComplete(
                    newVal =>
                    {
                        var alpha = Convert.ToSingle(newVal);
                        skeleton.skeleton.A = alpha;
                    });
    }
    
    public AppData.UserMonster NewUserMonster
    {
        get => _newUserMonster;
        set
        {
            _newUserMonster = value;
        }
    }
    /// <summary>
    /// A null source is skipped. Otherwise playback goes through SoundManager with the given
    /// ducking flag and value.
    /// </summary>
    private void PlaySFX(AudioSource audioSource, bool isDucking = false, float value = 0.5f)
    {
        if (audioSource != null)
        {
            SoundManager._Instance.PlayWithDucking(audioSource, isDucking, value);
        }
    }
}
