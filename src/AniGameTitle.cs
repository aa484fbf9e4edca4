/*
 * Runs the title screen by loading two cached background sprites and three monster skeletons, then
 * starting the app flow when the player taps. A tap counts only while isCanTap is set. A tap shows
 * the terms, fetching a session first if needed, or hands off to sync once terms are accepted.
 * Term acceptance and registration persist in PlayerPrefs as 1 or 0. OnDestroy unloads textures by
 * name prefix, clears the two cache entries and forces a collection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AniGameTitle : MonoBehaviour
{
	public TitleContentHandle titleContent;

	public GameObject gameTitle;
	public GameObject monster1;
	public GameObject monster2;
	public GameObject monster3;

	/// <summary>
	/// Set by Start when terms were accepted, by CanTap, and by the failure paths of the session
	/// and server checks. Each accepted tap clears it so repeated taps are ignored until one of
	/// those resets it.
	/// </summary>
	[HideInInspector]
	public bool isCanTap = false;

	public const string USER_TERM = "USER_TERM";
	private const string USER_REGISTED = "USER_REGISTED";

	public SpriteRenderer bg01;
	public SpriteRenderer bg02;
	void Awake() {
		
		Logger.Log("Load Image Title");
		// The sprite is assigned only when the callback receives one, with a centred pivot and
		// caching enabled; a null result leaves bg01 unchanged.
		StreamingTextureManager.Instance.LoadLocalImageToSprite("Images/BGScene/bg_game_title_1.jpg",(s) => {
				Logger.Log("bg_game_title_1 Load");
				if (s != null)
				{
					bg01.sprite = s;
					Logger.Log("bg_game_title_1 Load Success");
				}
			}, new Vector2(0.5f, 0.5f),isCache:true); 

		StreamingTextureManager.Instance.LoadLocalImageToSprite("Images/BGScene/bg_game_title_2.jpg",(s) => {
				Logger.Log("bg_game_title_2 Load");
				if (s != null)
				{
					bg02.sprite = s;
					Logger.Log("bg_game_title_2 Load Success");
				}
			}, new Vector2(0.5f, 0.5f),isCache:true); 
	}

	void Start() {
		if(IsTermAccepted) {
			isCanTap = true;
		}

		OnLoadMonster("MP-00407_lv2", monster1);
		OnLoadMonster("MP-00449_lv2", monster2);
		OnLoadMonster("MP-00501_lv2", monster3);
	}

	public void ActiveAnimation() {
		if(gameTitle != null) {
			gameTitle.SetActive(true);
		}
	}

	public void DeActiveAnimation() {
		if(gameTitle != null) {
			gameTitle.SetActive(false);
		}
	}

	public void CanTap() {
		isCanTap = true;
	}

	/// <summary>
	/// Unloads every loaded Texture2D whose name starts with bg, ef, sekiban or mini_, regardless
	/// of which scene loaded it.
	/// </summary>
	void OnDestroy() {
		Texture2D[] textures = Resources.FindObjectsOfTypeAll<Texture2D>();
		foreach (var texture in textures)
		{
			if (texture.name.StartsWith("bg") || texture.name.StartsWith("ef") || texture.name.StartsWith("sekiban") || texture.name.StartsWith("mini_"))
			{
				Resources.UnloadAsset (texture);
			}
		}

		StreamingTextureManager.Instance.ClearCacheById("Images\\BG_Game_Title\\bg_game_title_1.jpg");
		StreamingTextureManager.Instance.ClearCacheById("Images\\BG_Game_Title\\bg_game_title_2.jpg");

		System.GC.Collect();
	}

	public void OnTapStart() {
		// Taps are ignored while titleContent reports onLoadingGooglePlus.
		if(isCanTap && !titleContent.onLoadingGooglePlus) {
			SceneManager.Instance.MaintenanceNeedShow = null;
			SceneManager.Instance.SkipShowSystemDialog = false;
			isCanTap = false;

			if(!IsTermAccepted) {
				// The terms can be shown only with a session id, so an empty one triggers a single
				// session fetch first.
				if(!string.IsNullOrEmpty(HeaderHelper.SessionId)) {
					StartCoroutine(ShowTermAndCondition());
				} else {
					StartCoroutine(RetryGetSessionId());
				}	
			} else {
				
				// When a resumable tutorial exists, OnSwitchSynch is skipped and isCanTap stays
				// false.
				if(!TutorialService.HasResumeTutorial()) {
					titleContent.OnSwitchSynch();
				}
			}
		}
	}

	IEnumerator RetryGetSessionId() {
		// Only one fetch is attempted; if the session id is still empty, tapping is re-enabled.
		yield return SyncViewModel.GetSession();

		if(!string.IsNullOrEmpty(HeaderHelper.SessionId)) {
			StartCoroutine(ShowTermAndCondition());
		} else {
			isCanTap = true;
		}
	}

	/// <summary>
	/// done is set only by the success callback and apiStatus only by the failure callback. A
	/// maintenance status re-enables tapping without an error dialog, and any other status
	/// re-enables it when the error dialog closes.
	/// </summary>
	IEnumerator ShowTermAndCondition() {
		bool done = false;
		int apiStatus = 0;

		yield return titleContent.GetServerStatus(()=> { 
			done = true; 
		},(status)=> { 
			apiStatus = status; 
		});

		if(done) {
			titleContent.OnShowTermAndCondition();
		} else {
			if(apiStatus != GameDefine.SYSTEM_MAINTENANCE_STATUS_CODE) {
				SceneManager.Instance.ShowApiError(apiStatus,(object[] prms)=> {
					isCanTap = true;
				});
			} else {
				isCanTap = true;
			}
		}
	}

	public static bool IsTermAccepted {
		get {
			// Any stored value other than 1 reads as false.
			return PlayerPrefs.GetInt(USER_TERM, 0) == 1;
		}
		set {
			int yes = value ? 1 : 0;
			PlayerPrefs.SetInt(USER_TERM, yes);
		}
	}

	public static bool IsRegisted {
		get {
			return PlayerPrefs.GetInt(USER_REGISTED, 0) == 1;
		}
		set {
			int yes = value ? 1 : 0;
			PlayerPrefs.SetInt(USER_REGISTED, yes);
		}
	}

	/// <summary>
	/// When the skeleton arrives it is assigned to the target's SkeletonAnimation and Reset
	/// rebuilds it from the new data. The attachment of the customshadow slot is then cleared if
	/// that slot exists.
	/// </summary>
	private void OnLoadMonster(string id, GameObject skeleton) {
		AssetBundleManager.Instance.LoadSkeleton(id, (SkeletonDataAsset skeletonAsset) =>
		{
			if(skeleton != null) {
				SkeletonAnimation skeletonAnimation = skeleton.GetComponent<SkeletonAnimation>();
				
				if(skeletonAnimation != null) {
					skeletonAnimation.skeletonDataAsset = skeletonAsset;
					skeletonAnimation.Reset();
					//Remove shadown in animation
					Spine.Slot shadow = skeleton.GetComponent<SkeletonAnimation>().Skeleton.FindSlot("customshadow");
					if (shadow != null) shadow.Attachment = null;
				}
			}
		});
	}
}
