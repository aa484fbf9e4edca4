/*
 * Plays a monster evolution scene: the material icons fly into place around the monster, merge
 * into it, and the monster is then swapped for its evolved form. PassParams stores the old
 * monster, the new monster and the material list, and BeforeShow lays out the material icons and
 * starts the background animation. From there, events fired by the background and effect
 * animations drive a chain of coroutines: show monster, fly in materials, merge materials, evolve,
 * then show the click prompt. OnSwitchScene then leaves for the monster detail scene. On hide, the
 * animation objects are destroyed and skeleton caches are released unless the team page still uses
 * them.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

[BasicView]
public class EvolutionAniViewModel : SceneContext
{
    public Animator animator;
    public GameObject MainMonster;
	public GameObject[] listPosition;
	public Sprite[] listMaterial;
	public GameObject ElementPrefab;
	public GameObject ElementHolder;

    public GameObject skeleton;

    public Camera lwfCam;
    private LWFObject bgLWF;
    private LWFObject ef2LWF;
    private LWFObject ef_light_LWF;
    private LWFObject ef1_round_white_2_LWF;
    private LWFObject ef1_round_white_LWF;
    private LWFObject ef1_round_yellow_2_LWF;

    public GameObject bgGo;
    public GameObject ef2Go;
    public GameObject ef_light_GO;
    public GameObject ef1_round_white_2_GO;
    public GameObject ef1_round_white_GO;
    public GameObject ef1_round_yellow_2_GO;

    public GameObject clickTag;

    public float timeTween = 0.5f;
	public float timeSpace = 0.8f;
	public float timeCap = 0.1f;

    string resourcePath = "LWF/";
    string bg = "bg/";
    string ef_light = "ef_light/";
    string ef1_round_white_2 = "ef1_round_white_2/";
    string ef1_round_white = "ef1_round_white/";
    string ef1_round_yellow_2 = "ef1_round_yellow_2/";
    string evo_ef2 = "evo_ef2/";

    AppData.UserMonster _userMonster;
    AppData.UserMonster _newUserMonster;

    List<GameObject> listElement = new List<GameObject>();
	List<GameObject> listPos = new List<GameObject>();
	/// <summary>
	/// Rows of 1-based slot numbers into listPosition, picked by material count: one material uses
	/// slot 3, and three use slots 3, 2 and 4. So the material list must hold between 1 and 10
	/// entries.
	/// </summary>
	string[] segmentPos = new string[] { "3", "2,4", "3,2,4", "2,4,1,5", "3,2,4,1,5", "1,2,3,4,5,8", "1,2,3,4,5,7,9", "1,2,3,4,5,7,8,9", "1,2,3,4,5,6,7,9,10", "1,2,3,4,5,6,7,8,9,10" };

	public EvolutionAniViewModel()
    {
    }

    List<AppData.DataMaterial> _listMonsterElement = new List<AppData.DataMaterial> ();
    object[] _args;

    /// <summary>
    /// Expects args[2] to be the current monster, args[3] the evolved monster and args[4] the
    /// material list. The current monster's skeleton starts loading at once, and the stored args
    /// are reused later by OnSwitchScene.
    /// </summary>
    public override void PassParams(params object[] args) {
        _args = args;
        if (args != null && args.Length > 0)
        {
            UserMonster = (AppData.UserMonster)args[2];
            NewUserMonster = (AppData.UserMonster)args[3];
            OnLoadMonsterImg(UserMonster.MasterMonster.AnimationId);

            _listMonsterElement.Clear();
            // The list cleared above is replaced by the passed list rather than refilled.
            _listMonsterElement = args[4] as List<AppData.DataMaterial>;
        }
		clickTag.SetActive(false);
    }

    protected override FooterButtonType ActiveFooterButton { get { return FooterButtonType.MONSTER; } }

    protected override IEnumerator HideTransition() {
        yield return null;
        yield return StartCoroutine(FadeOut(null, -1f));
    }

    protected override IEnumerator ShowTransition() {
        yield return null;
        yield return StartCoroutine(FadeIn(null, -1f));
    }

    public override void BeforeLoad() {
        base.BeforeLoad();
        _listMonsterElement.Clear();
    }

    public override void BeforeHide() {
        base.BeforeHide();
        animator.enabled = false;
        // Starts fading the skeleton from opaque to transparent while the scene hides.
        AlphaMonsterAt(skeleton, 1f, 0f, GameDefine.TRANSITION_TIME);
    }

    public override void AfterHide() {
        base.AfterHide();

		// Puts the skeleton back to this fixed scale after the scene is hidden.
		Vector3 depend = new Vector3(0.1f, 0.2f, 1f);
        skeleton.transform.localScale = depend;
        destroyLWF();
        // Skeleton caches are kept for any monster still shown in the team on the page behind this
        // one. If both monsters are there, nothing is cleared. If that page is absent, the caches
        // for both monsters are released.
        MypageViewModel mypage = SceneManager.Instance.GetRef(ContextEnum.SCENE_MYPAGE, null, RefContextPositon.FORWARD) as MypageViewModel;
        if (mypage != null)
        {
            if (mypage.UiTeamView.CheckMasterMonsterInTeam(_userMonster) &&
                mypage.UiTeamView.CheckMasterMonsterInTeam(_newUserMonster))
            {
                skeleton.GetComponent<SkeletonAnimation>().customShaderName = "Spine/Skeleton";
            }
            else
            {
                if (!mypage.UiTeamView.CheckMasterMonsterInTeam(_userMonster))
                {
                    AssetBundleManager.Instance.ClearCacheById(_userMonster.MasterMonster.AnimationId);
                }

                if (!mypage.UiTeamView.CheckMasterMonsterInTeam(_newUserMonster))
                {
                    AssetBundleManager.Instance.ClearTextureSkeleton(skeleton, false);
                    AssetBundleManager.Instance.ClearCacheById(_newUserMonster.MasterMonster.AnimationId);
                }
            }
        }
        else
        {
            AssetBundleManager.Instance.ClearTextureSkeleton(skeleton, false);
            AssetBundleManager.Instance.ClearCacheById(_newUserMonster.MasterMonster.AnimationId);
            AssetBundleManager.Instance.ClearCacheById(_userMonster.MasterMonster.AnimationId);
        }

        skeleton.GetComponent<SkeletonAnimation>().skeletonDataAsset = null;
        skeleton.SetActive(false);
    }

    public override void AfterLoad() {
        base.AfterLoad();
    }

    /// <summary>
    /// Two slots hold the two delayed Run tasks made in OnApplyElementComplete, so
    /// ForceDestroyScene can abort them. indexRun is reset in BeforeShow so each showing writes
    /// slots 0 and 1 again.
    /// </summary>
    List<Run> runList = new List<Run> { null, null};
    int indexRun = 0;

    public override void BeforeShow() {
        base.BeforeShow();
        indexRun = 0;
        MainMonster.SetActive(false);
        animator.enabled = false;
		// Reads the material list stored by PassParams, so PassParams must run before the scene is
		// shown.
		OnInitElement ();
        StartCoroutine(OnShowBackground());
        skeleton.SetActive(true);
    }

    public override List<ContextEnum> HideModules() {
        return new List<ContextEnum> { ContextEnum.MODULE_FOOTER, ContextEnum.MODULE_HEADER };
    }

    /// <summary>
    /// Waits one frame, then makes sure each effect object has an LWFObject, reusing one left by an
    /// earlier showing. The background's StartAnimation event can only be hooked once its load
    /// callback fires. The light and ring effects are loaded, parked on frame 0 and hidden until an
    /// event plays them. ef2LWF is only loaded later, by showEffect2.
    /// </summary>
    IEnumerator OnShowBackground()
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

        if (ef2Go.GetComponent<LWFObject>() == null)
        {
            ef2LWF = ef2Go.AddComponent<LWFObject>();
        }
        else
        {
            ef2LWF = ef2Go.GetComponent<LWFObject>();
        }

        if (ef_light_GO.GetComponent<LWFObject>() == null)
        {
            ef_light_LWF = ef_light_GO.AddComponent<LWFObject>();
        }
        else {
            ef_light_LWF = ef_light_GO.GetComponent<LWFObject>();
        }

        if (ef1_round_white_2_GO.GetComponent<LWFObject>() == null)
        {
            ef1_round_white_2_LWF = ef1_round_white_2_GO.AddComponent<LWFObject>();
        }
        else {
            ef1_round_white_2_LWF = ef1_round_white_2_GO.GetComponent<LWFObject>();
        }

        if (ef1_round_white_GO.GetComponent<LWFObject>() == null)
        {
            ef1_round_white_LWF = ef1_round_white_GO.AddComponent<LWFObject>();
        }
        else
        {
            ef1_round_white_LWF = ef1_round_white_GO.GetComponent<LWFObject>();
        }

        if (ef1_round_yellow_2_GO.GetComponent<LWFObject>() == null)
        {
            ef1_round_yellow_2_LWF = ef1_round_yellow_2_GO.AddComponent<LWFObject>();
        }
        else {
            ef1_round_yellow_2_LWF = ef1_round_yellow_2_GO.GetComponent<LWFObject>();
        }

        bgLWF.Load(resourcePath + bg + "bg", resourcePath + bg, string.Empty, 0, 1, 0, lwfCam, true, false);
        bgLWF.AddLoadCallback((LWFObject l) =>
        {
            bgLWF.lwf.AddEventHandler("StartAnimation", startAnimation);
        });

        // Scales the material holder by panel width, but never below 0.85. A width of 640 gives
        // 64000/640/100 = 1.0, and a width of 800 gives 0.8, which is raised to 0.85.
        float scaleRatio = 64000f / RectTransform.rect.width / 100f;
        if (scaleRatio < 0.85f)
        {
            scaleRatio = 0.85f;
        }
        ElementHolder.transform.localScale = new Vector3(scaleRatio, scaleRatio, scaleRatio);

        ef_light_LWF.Load(resourcePath + ef_light + "ef_light", resourcePath + ef_light, string.Empty, 0, 1, 0, lwfCam, true, false);
        ef1_round_white_2_LWF.Load(resourcePath + ef1_round_white_2 + "ef1_round_white_2", resourcePath + ef1_round_white_2, string.Empty, 0, 1, 0, lwfCam, true, false);

        ef_light_LWF.lwf.rootMovie.GotoAndStop(0);
        ef_light_GO.SetActive(false);
        ef1_round_white_2_LWF.lwf.rootMovie.GotoAndStop(0);
        ef1_round_white_2_GO.SetActive(false);

        ef1_round_white_LWF.Load(resourcePath + ef1_round_white + "ef1_round_white", resourcePath + ef1_round_white, string.Empty, 0, 1, 0, lwfCam, true, false);
        ef1_round_white_LWF.lwf.rootMovie.GotoAndStop(0);
        ef1_round_white_GO.SetActive(false);

        ef1_round_yellow_2_LWF.Load(resourcePath + ef1_round_yellow_2 + "ef1_round_yellow_2", resourcePath + ef1_round_yellow_2, string.Empty, 0, 1, 0, lwfCam, true, false);
        ef1_round_yellow_2_LWF.lwf.rootMovie.GotoAndStop(0);
        ef1_round_yellow_2_GO.SetActive(false);
    }

    /// <summary>
    /// Runs on the background's StartAnimation event. It hides three sub-movies if the animation
    /// has them, then hooks showChar so the background's own timeline decides when the monster
    /// appears.
    /// </summary>
    void startAnimation(LWF.Movie m, LWF.Button b)
    {
        if (m.SearchMovieInstance("mcCir", true) != null)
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

        bgLWF.lwf.SetEventHandler("showChar", (LWF.Movie movie, LWF.Button button) =>
        {
            OnShowMonster();
        });
    }

	void showEffect1() {
        ef_light_LWF.lwf.rootMovie.GotoAndPlay(1);
        ef_light_GO.SetActive(true);

        ef1_round_white_2_LWF.lwf.rootMovie.GotoAndPlay(1);
        ef1_round_white_2_GO.SetActive(true);
    }

    void showEffect2() {
        // The effect's own events start the light, white-ring and yellow-ring effects. They are
        // hooked only after loading finishes.
        ef2LWF.Load(resourcePath + evo_ef2 + "evo_ef2", resourcePath + evo_ef2, string.Empty, 0, 1, 0, lwfCam, true, false);
        ef2LWF.AddLoadCallback((LWFObject l) =>
        {
            ef2LWF.lwf.AddEventHandler("showEfLight", showEfLight);
            ef2LWF.lwf.AddEventHandler("showEfRoundWhite", showEfRoundWhite);
            ef2LWF.lwf.AddEventHandler("showEfRoundYellow2", showEfRoundYellow2);
        });
        // On each call, the handler checks whether the root movie has reached its last frame.
        // isAlive is cleared so the stop and SwitchScene start happen once.
        ef2LWF.lwf.AddMovieEventHandler(ef2LWF.lwf.rootMovie.name, null, null, null, (LWF.Movie movie) =>
        {
            if (ef2LWF.lwf.rootMovie.currentFrame == ef2LWF.lwf.rootMovie.totalFrames && ef2LWF.isAlive)
            {
                ef2LWF.lwf.rootMovie.Stop();
                ef2LWF.isAlive = false;
                StartCoroutine(SwitchScene());
            }
        }, null, null);
    }
    void showEfLight(LWF.Movie m, LWF.Button b) {
        ef_light_LWF.lwf.rootMovie.GotoAndPlay(1);
        ef_light_GO.SetActive(true);
    }

    void showEfRoundWhite(LWF.Movie m, LWF.Button b) {
        // Starts at frame 13, while the other effects start at frame 1.
        ef1_round_white_LWF.lwf.rootMovie.GotoAndPlay(13);
        ef1_round_white_GO.SetActive(true);
    }

    void showEfRoundYellow2(LWF.Movie m, LWF.Button b) {
        ef1_round_yellow_2_LWF.lwf.rootMovie.GotoAndPlay(1);
        ef1_round_yellow_2_GO.SetActive(true);
    }

    /// <summary>
    /// Clears the LWF loader and destroys all six LWFObject components, then unloads the LWF
    /// resource cache and unused Unity assets. OnShowBackground has to add fresh components on the
    /// next showing.
    /// </summary>
    void destroyLWF() {
        LWFObject.SetLoader(null);
        DestroyObject(bgLWF);
        DestroyObject(ef2LWF);
        DestroyObject(ef_light_LWF);
        DestroyObject(ef1_round_white_2_LWF);
        DestroyObject(ef1_round_white_LWF);
        DestroyObject(ef1_round_yellow_2_LWF);
        LWF.UnityRenderer.ResourceCache.SharedInstance().UnloadAll();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Waits 1.5 seconds after the evolution effect ends, then hides the yellow ring and shows the
    /// click prompt.
    /// </summary>
    IEnumerator SwitchScene() {
        yield return new WaitForSeconds(1.5f);
        ef1_round_yellow_2_GO.SetActive(false);

        clickTag.SetActive(true);
    }

    /// <summary>
    /// Clears navigation history back to the evolution action scene. It then opens the detail scene
    /// for the evolved monster (args[3]).
    /// </summary>
    public void OnSwitchScene() {
        SceneManager.Instance.ClearHistoryToState(ContextEnum.SCENE_EVOLUTION_ACTION);
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MONSTER_DETAIL, _args[3]);
    }

    void OnInitElement()
    {
        listElement.Clear();
        listPos.Clear();

        int total = _listMonsterElement.Count;
        string posStr = segmentPos[total - 1];
        string[] strGet = posStr.Split(new char[] { ',' });

        for (int index = 0; index < total; index++)
        {
            // Slot numbers in segmentPos are 1-based, hence the minus one.
            GameObject prefabPos = listPosition[Convert.ToInt16(strGet[index]) - 1];
            GameObject prefabElement = (GameObject)GameObject.Instantiate(ElementPrefab);

            // MasterMaterialId is parsed as a 1-based index into listMaterial.
            prefabElement.GetComponent<MonsterElement>().SpriteThumb = listMaterial[Int32.Parse(_listMonsterElement[index].MasterMaterialId) - 1];
            prefabElement.transform.SetParent(ElementHolder.transform);
            // The first five icons start 450 units above their slot and any later ones 450 below,
            // so OnElementShow can tween them in from there.
            prefabElement.transform.localPosition = new Vector3(prefabPos.transform.localPosition.x, index < 5 ? prefabPos.transform.localPosition.y + 450 : prefabPos.transform.localPosition.y - 450, -3);
            prefabElement.transform.localScale = new Vector3(1, 1, 1);
            prefabElement.SetActive(true);

            listElement.Add(prefabElement);
			listPos.Add (prefabPos);
        }
    }
		
	/// <summary>
	/// Runs on the background's showChar event and starts the coroutine chain. After timeSpace the
	/// icons fly in, then merge one by one, then the evolution completes.
	/// </summary>
	private void OnShowMonster ()
	{
		MainMonster.SetActive (true);
		animator.enabled = true;
		animator.SetTrigger ("SHOW");
		PlaySFX (sfx_68);
		StartCoroutine (OnShowMonsterComplete ());
	}

	private IEnumerator OnShowMonsterComplete ()
	{
		yield return new WaitForSeconds (timeSpace);

		StartCoroutine(OnShowElement());
	}

	/// <summary>
	/// Icons launch timeCap apart, and each tween runs in parallel for timeTween.
	/// </summary>
	private IEnumerator OnShowElement ()
	{
        for (int index = 0; index < listElement.Count; index++) {
			PlaySFX (sfx_77);
			OnElementShow (listElement [index], listPos [index]); 
			yield return new WaitForSeconds(timeCap);
        }

		StartCoroutine(OnShowElementComplete());
	}

	private IEnumerator OnShowElementComplete ()
	{
		// Waits for the last tween plus a pause. With the defaults and three materials, that is
		// 0.8 + 0.5 + 3 × 0.1 = 1.6 seconds.
		yield return new WaitForSeconds(timeSpace + timeTween + listElement.Count * timeCap);

		StartCoroutine(OnApplyElement());
	}

	/// <summary>
	/// Each icon is tinted and sent into the monster, with timeCap + timeTween (0.6 s by default)
	/// between them. The last icon instead starts the evo_ef2 effect, whose final frame later leads
	/// to SwitchScene.
	/// </summary>
	private IEnumerator OnApplyElement ()
	{
        for (int index = 0; index < listElement.Count; index++)
        {
			listElement [index].GetComponent<MonsterElement> ().OnApplyTint ();
            OnElementApply(listElement[index]); 

            if(index < listElement.Count - 1) {
                PlaySFX (sfx_78, false);
                yield return new WaitForSeconds (timeCap + timeTween);
            }
            else {
                showEffect2();
                PlaySFX (sfx_78, false);
                yield return new WaitForSeconds (timeTween);
            }
        }

		StartCoroutine(OnApplyElementComplete());
	}

	private IEnumerator OnApplyElementComplete ()
	{
		PlaySFX (sfx_79, false);
		yield return new WaitForSeconds (timeCap);
		animator.SetTrigger ("EVOLUTION_COMPLETE");
        // Sound is muted for 3.5 seconds. After 1 second, the evolved monster's skeleton replaces
        // the current one.
        SoundManager._Instance.Mute(true, false);
        runList[indexRun++] = Run.After(3.5f, () => {
            SoundManager._Instance.UnMute();
        });

        runList[indexRun++] = Run.After(1f, () => {
            PlaySFX (sfx_86, true);
            PlaySFX(sfx_75, false);
            OnLoadMonsterImg(NewUserMonster.MasterMonster.AnimationId);
        });

        // Only the list is emptied here. Each icon object is destroyed in its own tween completion
        // in OnElementApply.
        listElement.Clear();
    }

	private void OnElementShow (GameObject go, GameObject target)
	{
		LeanTween.moveLocal (go, new Vector3 (target.transform.localPosition.x, target.transform.localPosition.y), timeTween).setEase (LeanTweenType.easeOutBack);
	}

	private void OnElementApply (GameObject go)
	{
		// Each icon is pulled to 100 units above MainMonster. When it arrives, the light and
		// white-ring effects replay, the animator gets APPLY_EVOLUTION and the icon is destroyed.
		LeanTween.moveLocal (go, new Vector3 (MainMonster.transform.localPosition.x, MainMonster.transform.localPosition.y + 100), timeTween).setEase (LeanTweenType.easeInBack).setOnComplete ((object newVal) =>
         {
             showEffect1();
			animator.SetTrigger ("APPLY_EVOLUTION");
			Destroy (go);
		});
	}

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

    /// <summary>
    /// Loads asynchronously. If the asset or the SkeletonAnimation component is missing, the
    /// callback leaves the skeleton unchanged. Otherwise it resets the skeleton to full opacity,
    /// empties the "customshadow" slot and rescales MainMonster.
    /// </summary>
    void OnLoadMonsterImg(string id)
    {
        AssetBundleManager.Instance.LoadSkeleton(id, (skeletonAsset) =>
        {
            SkeletonAnimation skeletonAnimation = skeleton.GetComponent<SkeletonAnimation>();
            if (skeletonAsset == null || skeletonAnimation == null)
            {
                return;
            }
            skeletonAnimation.skeletonDataAsset = skeletonAsset;
            skeletonAnimation.Reset();
            skeletonAnimation.Skeleton.A = 1;

            Spine.Slot slot = skeletonAnimation.Skeleton.FindSlot("customshadow");
            if(slot != null) {
                slot.Attachment = null;
            }

            skeletonAnimation.customShaderName = "Spine/Skeleton";

            CheckScaleMonster();
        }, true, null, false);
    }

    void CheckScaleMonster()
    {
        MainMonster.transform.localScale = new Vector3(77, 77, 77);
    }

    private void AlphaMonsterAt(GameObject go, float from, float to, float time)
    {
        // Nothing happens if the renderer is disabled or no skeleton data is set. The alpha is
        // written only in the completion callback, not during the tween.
        MeshRenderer childRender = go.GetComponent<MeshRenderer>();
        SkeletonAnimation skeleton = go.GetComponent<SkeletonAnimation>();
        if (childRender.enabled && skeleton.skeletonDataAsset != null)
        {
            LeanTween.value(go, from, to, time).setOnComplete((object newVal) =>
            {
                float returnValue = Convert.ToSingle(newVal);
                skeleton.skeleton.A = returnValue;
            });
        }
    }

    public AppData.UserMonster NewUserMonster
    {
        get
        {
            return _newUserMonster;
        }
        set
        {
            _newUserMonster = value;
        }
    }

	public AudioSource sfx_68;
	public AudioSource sfx_77;
	public AudioSource sfx_78;
	public AudioSource sfx_79;
    public AudioSource sfx_86;
    public AudioSource sfx_75;

    /// <summary>
    /// Does nothing for a missing AudioSource. Ducking is off and the value is 0.5 unless given.
    /// </summary>
    void PlaySFX (AudioSource audioSource, bool isDucking = false, float value = 0.5f)
	{
		if (audioSource != null) {
			SoundManager._Instance.PlayWithDucking (audioSource, isDucking, value);
		}
	}

    public override void ForceDestroyScene()
    {
        base.ForceDestroyScene ();

        // Aborts any Run task still pending so it cannot fire after the scene is torn down. Unused
        // slots stay null and are skipped.
        foreach (Run r in runList) {
            if (r != null) {
                r.Abort ();
            }
        }
    }
}
