/*
 * Plays the monster fusion sequence: material thumbnails fly into slots around the monster and
 * then one by one into it, while LWF effect movies and Animator triggers play. Afterwards the
 * result monster's skeleton replaces the old one and a tap target appears. PassParams supplies the
 * old monster, the result monster and the materials, and loads the old skeleton. BeforeShow builds
 * the material objects and starts loading the LWF movies. The background's StartAnimation and
 * showChar events then start a chain of coroutines, each starting the next. AfterHide destroys the
 * LWF components and frees cached skeleton assets unless the MyPage team still uses them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using LWF;
using LWF.UnityRenderer;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;

[BasicView]
public class FusionAniViewModel : SceneContext {

	public Animator animator;
	
	public GameObject MainMonster;
	public GameObject[] listPosition;
	public GameObject ElementPrefab;
	public GameObject ElementHolder;
	public GameObject skeleton;
	public Camera lwfCam;
	
	public float timeTween = 0.5f;
	public float timeSpace = 0.8f;
	public float timeCap = 0.1f;
	
	private string resourcePath = "LWF/";
	private string bg = "bg/";
	private string fusion_eff1 = "fusion_eff1/";
	private string ef1_round_blue = "ef1_round_blue/";
	private string ef_light_blue = "ef_light_blue/";
	private string ef1_round_white = "ef1_round_white/";
	
	LWFObject bgLWF;
	LWFObject fusion_eff1_LWF;
	LWFObject ef1_round_blue_LWF;
	LWFObject ef_light_blue_LWF;
	LWFObject ef1_round_white_LWF;
	
	public GameObject bgGo;
	public GameObject fusion_eff1_GO;
	public GameObject ef1_round_blue_GO;
	public GameObject ef_light_blue_GO;
	public GameObject ef1_round_white_GO;
	public GameObject clickTag;
	
	List<GameObject> listElement = new List<GameObject>();
	List<GameObject> listPos = new List<GameObject>();
	/// <summary>
	/// Row n-1 lists the 1-based listPosition slots used for n materials; 3 materials use "3,2,4",
	/// so slots 3, 2 and 4.
	/// </summary>
	string[] segmentPos = new string[] {
		"3",
		"2,4",
		"3,2,4",
		"2,4,1,5",
		"3,2,4,1,5",
		"1,2,3,4,5,8",
		"1,2,3,4,5,7,9",
		"1,2,3,4,5,7,8,9",
		"1,2,3,4,5,6,7,9,10",
		"1,2,3,4,5,6,7,8,9,10"
	};
	
	private AppData.UserMonster _userMonster;
	public AppData.UserMonster UserMonster {
		get { return _userMonster; }
		set { _userMonster = value; }
	}
	
	private AppData.UserMonster _newUserMonster;
	public AppData.UserMonster NewUserMonster {
		get { return _newUserMonster; }
		set { _newUserMonster = value; }
	}

	private List<AppData.DataMonsterMaterial> _listMonsterElement = new List<AppData.DataMonsterMaterial> ();
	private int indexRun;
	/// <summary>
	/// One slot per callback scheduled in OnApplyElementComplete, filled through indexRun and kept
	/// so ForceDestroyScene can abort pending ones.
	/// </summary>
	List<Run> runList = new List<Run> { null, null, null };

	public AudioSource sfx_68;
	public AudioSource sfx_69;
	public AudioSource sfx_70;
	public AudioSource sfx_79;
	public AudioSource sfx_86;
	public AudioSource sfx_75;

	protected override FooterButtonType ActiveFooterButton { get { return FooterButtonType.MONSTER; } }

	private object[] _args;
	/// <summary>
	/// Index 2 is the current monster, 3 the fusion result and 4 the material list. _args is kept
	/// so OnSwitchScene can pass index 3 on. clickTag stays hidden until SwitchScene shows it.
	/// </summary>
	public override void PassParams (params object[] args) {
		_args = args;
		if (args != null && args.Length > 0) {
			UserMonster = (AppData.UserMonster)args [2];
			NewUserMonster = (AppData.UserMonster)args [3];
		
			OnLoadMonsterImg(UserMonster.MasterMonster.AnimationId);
			
			_listMonsterElement.Clear ();
			_listMonsterElement.AddRange ((List<AppData.DataMonsterMaterial>)args [4]);
		}
		
		clickTag.SetActive(false);
	}

	protected override IEnumerator HideTransition () {
		yield return null;
		yield return StartCoroutine (this.FadeOut ());
	}

	protected override IEnumerator ShowTransition () {
		yield return null;
		yield return StartCoroutine (this.FadeIn ());
	}

	public override void BeforeLoad () {
		base.BeforeLoad ();
		_listMonsterElement.Clear ();
	}

	public override void AfterLoad () {
		base.AfterLoad ();
	}

	public override void BeforeShow () {
		base.BeforeShow ();

		// Restarts at zero because every run fills all three runList slots.
		indexRun = 0;
		
		MainMonster.SetActive(false);
		animator.enabled = false;
		
		OnInitElement();
		
		StartCoroutine(OnShowBackground());
		skeleton.SetActive(true);
	}

	public override void BeforeHide () {
		base.BeforeHide ();
		
		animator.enabled = false;
		
		AlphaMonsterAt(skeleton, 1.0f, 0.0f, GameDefine.TRANSITION_TIME);
	}

	public override void AfterHide () {
		base.AfterHide ();
		
		skeleton.transform.localScale = new Vector3(0.1f,0.2f,1);
		
		destroyLWF();
		
		// A monster's cached skeleton is cleared only when the MyPage team does not contain it;
		// without a MyPage view model, both are cleared.
		MypageViewModel viewModel = SceneManager.Instance.GetRef(ContextEnum.SCENE_MYPAGE) as MypageViewModel;
		if (viewModel != null) {
			if (!viewModel.UiTeamView.CheckMasterMonsterInTeam(UserMonster) ||
				!viewModel.UiTeamView.CheckMasterMonsterInTeam(NewUserMonster)) {
				if (!viewModel.UiTeamView.CheckMasterMonsterInTeam(UserMonster))
					AssetBundleManager.Instance.ClearCacheById (UserMonster.MasterMonster.AnimationId);
				
				if (!viewModel.UiTeamView.CheckMasterMonsterInTeam(NewUserMonster)) {
					AssetBundleManager.Instance.ClearTextureSkeleton(skeleton);
					AssetBundleManager.Instance.ClearCacheById (NewUserMonster.MasterMonster.AnimationId);
				}
			}
			else {
				// Both monsters are in the team, so their assets stay cached and only the shader
				// name is reset.
				skeleton.GetComponent<SkeletonAnimation>().customShaderName = "Spine/Skeleton";
			}
		}
		else {
			AssetBundleManager.Instance.ClearTextureSkeleton(skeleton);
			AssetBundleManager.Instance.ClearCacheById (UserMonster.MasterMonster.AnimationId);
			AssetBundleManager.Instance.ClearCacheById (NewUserMonster.MasterMonster.AnimationId);
		}
		
		skeleton.GetComponent<SkeletonAnimation>().skeletonDataAsset = null;
		skeleton.SetActive(false);
	}

	public override List<ContextEnum> HideModules () {
		return new List<ContextEnum> {
			ContextEnum.MODULE_FOOTER,
			ContextEnum.MODULE_HEADER
		};
	}
	
	IEnumerator OnShowBackground()
	{
		yield return new WaitForEndOfFrame();
		// destroyLWF removes these components on hide, so on a later show they are added again;
		// otherwise the existing ones are reused.
		if (bgGo.GetComponent<LWFObject>() == null) {
			bgLWF = bgGo.AddComponent<LWFObject>();
		}
		else {
			bgLWF = bgGo.GetComponent<LWFObject>();
		}

		if (fusion_eff1_GO.GetComponent<LWFObject>() == null) {
			fusion_eff1_LWF = fusion_eff1_GO.AddComponent<LWFObject>();
		}
		else {
			fusion_eff1_LWF = fusion_eff1_GO.GetComponent<LWFObject>();
		}
		
		if (ef1_round_blue_GO.GetComponent<LWFObject>() == null) {
			ef1_round_blue_LWF = ef1_round_blue_GO.AddComponent<LWFObject>();
		}
		else {
			ef1_round_blue_LWF = ef1_round_blue_GO.GetComponent<LWFObject>();
		}
		
		if (ef_light_blue_GO.GetComponent<LWFObject>() == null) {
			ef_light_blue_LWF = ef_light_blue_GO.AddComponent<LWFObject>();
		}
		else {
			ef_light_blue_LWF = ef_light_blue_GO.GetComponent<LWFObject>();
		}
		
		if (ef1_round_white_GO.GetComponent<LWFObject>() == null) {
			ef1_round_white_LWF = ef1_round_white_GO.AddComponent<LWFObject>();
		}
		else {
			ef1_round_white_LWF = ef1_round_white_GO.GetComponent<LWFObject>();
		}

		bgLWF.Load(resourcePath+bg+"bg", resourcePath+bg, "", reload: true, camera: lwfCam);
		// After the background loads, its StartAnimation event hides the circle layers and wires
		// showChar, which starts the monster sequence.
		bgLWF.AddLoadCallback((l) => {
			bgLWF.lwf.AddEventHandler("StartAnimation", startAnimation);
		});
		
		fusion_eff1_LWF.Load(resourcePath+fusion_eff1+"fusion_eff1", resourcePath+fusion_eff1, "", reload: true, camera: lwfCam);
		// Each effect movie is parked on frame 0 and hidden until an event plays it.
		fusion_eff1_LWF.lwf.rootMovie.GotoAndStop(0);
		fusion_eff1_GO.SetActive( false);
		fusion_eff1_LWF.AddLoadCallback((l) => {
			fusion_eff1_LWF.lwf.AddEventHandler("showEfLightBlue", showEfLightBlue);
			fusion_eff1_LWF.lwf.AddEventHandler("showEfRoundBlue", showEfRoundBlue);
			fusion_eff1_LWF.lwf.AddEventHandler("showEfRoundWhite", showEfRoundWhite);
			fusion_eff1_LWF.lwf.AddEventHandler("pauseEfRoundWhite", pauseEfRoundWhite);
			fusion_eff1_LWF.lwf.AddEventHandler("resumeEfRoundWhite", resumeEfRoundWhite);
		});
		// Effect1 is played from frame 1 and reset and hidden at frame 9. Effect2 starts at frame
		// 11 and runs to the last frame, where clearing isAlive lets SwitchScene start only once.
		fusion_eff1_LWF.lwf.AddMovieEventHandler (fusion_eff1_LWF.lwf.rootMovie.name, null, null, null, (Movie movie) => {
			if (fusion_eff1_LWF.lwf.rootMovie.currentFrame == 9 ) {
				fusion_eff1_LWF.lwf.rootMovie.GotoAndStop(0);
				fusion_eff1_GO.SetActive( false);
			}
			if (fusion_eff1_LWF.lwf.rootMovie.currentFrame == fusion_eff1_LWF.lwf.rootMovie.totalFrames 
				&& fusion_eff1_LWF.isAlive
			) {
				fusion_eff1_LWF.lwf.rootMovie.Stop();
				fusion_eff1_LWF.isAlive = false;
				StartCoroutine(SwitchScene());
			}
		}, null, null);
		
		// 64000/width/100 equals 640/width: a 640-wide rect gives 1.0, and an 800-wide rect gives
		// 0.8, which is clamped up to 0.85.
		float scaleRatio = 64000.0f / RectTransform.rect.width / 100;
		if(scaleRatio < 0.85f)
			scaleRatio = 0.85f;
			
		ElementHolder.transform.localScale = new Vector3(scaleRatio, scaleRatio, scaleRatio);
		
		ef_light_blue_LWF.Load(resourcePath+ef_light_blue+"ef_light_blue", resourcePath+ef_light_blue, "", reload: true, camera: lwfCam);
		ef_light_blue_LWF.lwf.rootMovie.GotoAndStop(0);
		ef_light_blue_GO.SetActive( false);
		
		ef1_round_blue_LWF.Load(resourcePath+ef1_round_blue+"ef1_round_blue", resourcePath+ef1_round_blue, "", reload: true, camera: lwfCam);
		ef1_round_blue_LWF.lwf.rootMovie.GotoAndStop(0);
		ef1_round_blue_GO.SetActive( false);
		
		ef1_round_white_LWF.Load(resourcePath+ef1_round_white+"ef1_round_white", resourcePath+ef1_round_white, "", reload: true, camera: lwfCam);
		ef1_round_white_LWF.lwf.rootMovie.GotoAndStop(0);
		ef1_round_white_GO.SetActive( false);
	}
	
	private void showEfLightBlue(Movie m, Button b) {
		ef_light_blue_LWF.lwf.rootMovie.GotoAndPlay(1);
		ef_light_blue_GO.SetActive( true);
	}
	private void showEfRoundBlue(Movie m, Button b) {
		ef1_round_blue_LWF.lwf.rootMovie.GotoAndPlay(1);
		ef1_round_blue_GO.SetActive( true);
	}
	/// <summary>
	/// The white ring plays from frame 13. pauseEfRoundWhite holds it on frame 20, and
	/// resumeEfRoundWhite continues it from frame 24.
	/// </summary>
	private void showEfRoundWhite(Movie m, Button b) {
		ef1_round_white_LWF.lwf.rootMovie.GotoAndPlay(13);
		ef1_round_white_GO.SetActive( true);
	}
	private void pauseEfRoundWhite(Movie m, Button b) {
		ef1_round_white_LWF.lwf.rootMovie.GotoAndStop(20);
	}
	private void resumeEfRoundWhite(Movie m, Button b) {
		ef1_round_white_LWF.lwf.rootMovie.GotoAndPlay(24);
	}
	
	private void startAnimation(Movie m, Button b)
	{
		if (m.SearchMovieInstance("mcCir", true) != null) {
			m.SearchMovieInstance("mcCir", true).SetVisible(false);
		}

		if (m.SearchMovieInstance("mcCirWhite", true) != null) {
			m.SearchMovieInstance("mcCirWhite", true).SetVisible(false);
		}

		if (m.SearchMovieInstance("mcYellow", true) != null) {
			m.SearchMovieInstance("mcYellow", true).SetVisible(false);
		}
		
		// OnShowMonster is reached only through this handler, which is set only after
		// StartAnimation fires.
		bgLWF.lwf.SetEventHandler ("showChar", (movie, button) => {
			OnShowMonster();
		});
	}
	
	private void showEffect1() {
		fusion_eff1_LWF.lwf.rootMovie.GotoAndPlay(1);
		fusion_eff1_GO.SetActive( true);
	}
	
	/// <summary>
	/// Plays the same movie from frame 11, past the frame-9 reset, so it reaches the last frame and
	/// starts SwitchScene.
	/// </summary>
	private void showEffect2() {
		fusion_eff1_GO.SetActive( true);
		fusion_eff1_LWF.lwf.rootMovie.GotoAndPlay(11);
	}
	
	private void destroyLWF() {
		// Destroys only the LWF components, leaving their GameObjects for reuse, then drops cached
		// LWF resources and unused assets.
		LWFObject.SetLoader(null, null, null);
		DestroyObject(bgLWF);
		DestroyObject(fusion_eff1_LWF);
		DestroyObject(ef1_round_blue_LWF);
		DestroyObject(ef_light_blue_LWF);
		DestroyObject(ef1_round_white_LWF);
		ResourceCache.SharedInstance().UnloadAll();
		Resources.UnloadUnusedAssets();
	}
	
	IEnumerator SwitchScene()
	{
		yield return new WaitForSeconds(1.5f);
		clickTag.SetActive(true);
	}
	
	/// <summary>
	/// Handler for the tap once clickTag is shown: clears history back to the evolution action
	/// state, then opens monster detail with the fusion result.
	/// </summary>
	public void OnSwitchScene(){
		
		SceneManager.Instance.ClearHistoryToState(ContextEnum.SCENE_EVOLUTION_ACTION);
		
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_MONSTER_DETAIL, _args[3]);
	}
	
	private void OnInitElement()
	{
		listElement.Clear();
		listPos.Clear();
		
		int numEle = _listMonsterElement.Count;
		// The material count picks the row. With 6 materials, "1,2,3,4,5,8" is used, and each
		// token is turned into a zero-based listPosition index.
		string segment = segmentPos[numEle-1]; 
		string[] split = segment.Split(new Char [] {','});
		
		for(int idx = 0; idx < numEle; idx++){
			GameObject go = listPosition[Convert.ToInt16(split[idx])-1];
			
			GameObject ele = GameObject.Instantiate(ElementPrefab) as GameObject;
			ele.GetComponent<MonsterElement>().ThumbId = _listMonsterElement[idx].Resource;
			ele.transform.SetParent(ElementHolder.transform);
			// The first five elements start 450 units above their slot and later ones 450 below,
			// so OnElementShow slides them in. With 6 materials, the sixth (slot 8) rises from
			// below.
			ele.transform.localPosition = new Vector3(go.transform.localPosition.x, idx < 5 ? go.transform.localPosition.y + 450f : go.transform.localPosition.y - 450, -3f);
			
			ele.transform.localScale = new Vector3(1f, 1f, 1f);
			ele.SetActive(true);
			
			listElement.Add(ele);
			listPos.Add(go);
		}
	}
	
	private void OnShowMonster()
	{
		
		MainMonster.SetActive(true);
		animator.enabled = true;
		animator.SetTrigger("SHOW");
		
		PlaySFX(sfx_68);
		
		StartCoroutine(OnShowMonsterComplete());
	}
	
	IEnumerator OnShowMonsterComplete() {
		// Gives the SHOW animation timeSpace seconds before the elements fly out.
		yield return new WaitForSeconds(timeSpace);
		StartCoroutine(OnShowElement());
	}
	
	IEnumerator OnShowElement(){
		
		for(int idx = 0; idx < listElement.Count; idx ++) 
		{
			OnElementShow(listElement[idx], listPos[idx]);
			PlaySFX(sfx_69);
			yield return new WaitForSeconds(timeCap);
		}
		
		StartCoroutine(OnShowElementComplete());	
	}
	
	IEnumerator OnShowElementComplete() {
		// Lets the last tween settle before applying. With 3 materials and default timings, this
		// is 0.8 + 0.5 + 3 × 0.1 = 1.6 s.
		yield return new WaitForSeconds(timeSpace + timeTween + (listElement.Count * timeCap));
		StartCoroutine(OnApplyElement());
	}
	
	IEnumerator OnApplyElement()
	{
		
		for(int idx = 0; idx < listElement.Count; idx ++) {
			listElement[idx].GetComponent<MonsterElement>().OnApplyTint();
			
			OnElementApply(listElement[idx]);
			
			// Between elements the wait covers a gap plus one tween. After the last one it covers
			// only its tween, so completion follows right after the final hit.
			if(idx < listElement.Count - 1){
				PlaySFX(sfx_70);
				yield return new WaitForSeconds(timeCap + timeTween);
			}
			else {
				PlaySFX(sfx_70);
				yield return new WaitForSeconds(timeTween);
			}
		}
		
		StartCoroutine(OnApplyElementComplete());
	}
	
	IEnumerator OnApplyElementComplete() {
		PlaySFX(sfx_79);
		
		yield return new WaitForSeconds(timeCap);
		
		showEffect2();
		
		animator.SetTrigger("EVOLUTION_COMPLETE");
		SoundManager._Instance.Mute();
		
		// Sound stays muted for the finale, and the three scheduled callbacks are stored so
		// ForceDestroyScene can abort them. Their order matches the three runList slots.
		runList[indexRun++] = Run.After(3.5f, () => {
			SoundManager._Instance.UnMute();
		});
		
		runList[indexRun++] = Run.After(1f, () => {
			// Loading the result's skeleton onto the same object swaps the displayed monster.
			OnLoadMonsterImg(NewUserMonster.MasterMonster.AnimationId);
			
			PlaySFX(sfx_86, true);
		});
		
		runList[indexRun++] = Run.After(0.5f, () => {
			PlaySFX(sfx_75);
		});
		
		// Only the list is cleared; the element objects themselves are destroyed in
		// OnElementApply's tween completion.
		listElement.Clear();
		
	}
	
	private void OnElementShow(GameObject go, GameObject target) {
		LeanTween.moveLocal(go, new Vector3(target.transform.localPosition.x, target.transform.localPosition.y), timeTween).setEase(LeanTweenType.easeOutBack);
	}
	
	private void OnElementApply(GameObject go)
	{
		// Each element ends 100 units above the monster. Its arrival replays effect1, fires
		// APPLY_EVOLUTION and destroys the element.
		LeanTween.moveLocal(go, new Vector3(MainMonster.transform.localPosition.x, MainMonster.transform.localPosition.y + 100f), timeTween).setEase(LeanTweenType.easeInBack).setOnComplete((newVal) => {
			showEffect1();
			animator.SetTrigger("APPLY_EVOLUTION");
			Destroy(go);
		});
	}
	private void OnLoadMonsterImg (string id) {
		// Used for both the old and the result monster: resets the skeleton, forces alpha 1, and
		// removes the customshadow attachment when that slot exists.
		AssetBundleManager.Instance.LoadSkeleton(id, (SkeletonDataAsset skeletonAsset) => {
				SkeletonAnimation spine = skeleton.GetComponent<SkeletonAnimation>();
				spine.skeletonDataAsset = skeletonAsset;
				spine.Reset();
				spine.Skeleton.A = 1;
				spine.customShaderName = "Spine/Skeleton";
				Slot shadowSlot = spine.Skeleton.FindSlot("customshadow");
				if (shadowSlot != null) {
					shadowSlot.Attachment = null;
				}
				
				CheckScaleMonster();		
			}
		);
	}

	private void CheckScaleMonster() {
		MainMonster.transform.localScale = new Vector3(77f, 77f, 77f);
	}
	
	private void AlphaMonsterAt(GameObject go, float from, float to, float time) {
		MeshRenderer mesh = go.GetComponent<MeshRenderer>();
		SkeletonAnimation skeleton = go.GetComponent<SkeletonAnimation>();
		
		// Does nothing unless the renderer is enabled and skeleton data is present. The alpha is
		// applied only when the tween completes, using the value passed to the callback.
		if(mesh.enabled && skeleton.skeletonDataAsset != null)
		LeanTween.value (go, from, to, time).setOnComplete((newVal) => {
			float colVal = Convert.ToSingle(newVal);
			skeleton.skeleton.A = colVal;
		});
	}
	
	/// <summary>
	/// Null sources are skipped; the ducking flag and value are passed through to SoundManager.
	/// </summary>
	private void PlaySFX (AudioSource audioSource, bool isDucking = false, float value = 0.5f) {
		if (audioSource != null) {
			SoundManager._Instance.PlayWithDucking(audioSource, isDucking, value);
		}
	}
	
	public override void ForceDestroyScene () {
		base.ForceDestroyScene ();
		// Slots never filled are null, for example when the scene is destroyed before
		// OnApplyElementComplete runs.
		foreach (Run run in runList) {
			if (run != null) {
				run.Abort ();
			}
		}
	}
}
