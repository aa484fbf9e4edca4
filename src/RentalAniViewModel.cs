/*
 * Plays a rental animation scene for one user monster. PassParams takes the monster and its rental
 * status and starts loading the monster's Spine skeleton. BeforeShow shrinks and shows the
 * skeleton, then a coroutine loads the LWF background, waits, activates the rental object and
 * fires an Animator trigger named after the status. OnWaitForNextScene later moves to a confirm or
 * detail scene chosen by the status. AfterHide tears down the LWF objects and frees the skeleton
 * assets unless the My Page team still holds the monster.
 */
using UnityEngine;
using System.Collections;
using Foundation;
using System;
using System.Collections.Generic;
using LWF;
using System.Linq;
[BasicView]
public class RentalAniViewModel : SceneContext
{
	public Animator aniRental;
	public GameObject MainMonster;
	public GameObject rentalGo;
	public GameObject skeleton;
	public Camera lwfCam;
	private LWFObject bg_LWF;
	private LWFObject ef1_round_yellow_LWF;

	public GameObject bg_Go;
	public GameObject ef1_round_yellow_GO;
	AppData.UserMonster					_userMonster;

	RentalStatusTypeEnum rentalType = RentalStatusTypeEnum.RENTAL;
	string resourcePath = "LWF/";
	string bg = "bg/";
	
	#region Life Cycle Super Class
	
	public RentalAniViewModel()
	{
	}

	/// <summary>
	/// Reads args[0] as the user monster and args[1] as a RentalStatusTypeEnum. Null or empty args
	/// leave the earlier monster and the RENTAL default in place.
	/// </summary>
	public override void PassParams(params object[] args)
	{
		if(args!=null && args.Length>0)
		{
			UserMonster = (AppData.UserMonster)args[0];
			rentalType = (RentalStatusTypeEnum)args[1];
			OnLoadMonsterImg(UserMonster.MasterMonster.AnimationId);
		}
	}

	/// <summary>
	/// Runs every frame and puts the custom shader name back to Spine/Skeleton whenever the
	/// renderer's shared material has switched to another shader.
	/// </summary>
	void Update(){
		if(skeleton.GetComponent<SkeletonAnimation>() != null)
		{
			SkeletonAnimation tempSkelton = skeleton.GetComponent<SkeletonAnimation>();
			MeshRenderer tempMesh = skeleton.GetComponent<MeshRenderer>();
			if(tempMesh != null && tempMesh.sharedMaterial != null 
				&& tempMesh.sharedMaterial.shader.name != "Spine/Skeleton")
				tempSkelton.customShaderName = "Spine/Skeleton";
		}
	}
	
	protected override FooterButtonType ActiveFooterButton
	{
		get{
			return FooterButtonType.MONSTER;
		}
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

	public override void BeforeLoad ()
	{
		base.BeforeLoad ();
	}

	public override void AfterLoad ()
	{
		base.AfterLoad ();
	}

	public override void BeforeShow ()
	{
		base.BeforeShow ();
		// The skeleton starts at a tenth of its scale and is shown before the background coroutine
		// has waited a frame.
		skeleton.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
		if(rentalGo.activeSelf)
		{
			rentalGo.SetActive(false);
		}
		StartCoroutine(OnShowBackground());
		skeleton.SetActive(true);
		skeleton.GetComponent<SkeletonAnimation>().customShaderName = "Spine/Skeleton";
	}

	public override void BeforeHide ()
	{
		base.BeforeHide ();
	}

	public override void AfterHide ()
	{
		base.AfterHide ();
		rentalGo.SetActive(false);
		destroyLWF ();

		// If the My Page team view holds this monster, its textures and cache are kept and only
		// the shader name is restored. Otherwise both are cleared, and that includes the case
		// where no My Page scene is registered.
		MypageViewModel mypageVM = SceneManager.Instance.GetRef(ContextEnum.SCENE_MYPAGE) as MypageViewModel;
		if(mypageVM != null)
		{
			if(!mypageVM.UiTeamView.CheckMasterMonsterInTeam(UserMonster))
			{
				AssetBundleManager.Instance.ClearTextureSkeleton(skeleton, false);
				AssetBundleManager.Instance.ClearCacheById(UserMonster.MasterMonster.AnimationId);
			}
			else
				skeleton.GetComponent<SkeletonAnimation>().customShaderName = "Spine/Skeleton";
		}
		else
		{
			AssetBundleManager.Instance.ClearTextureSkeleton(skeleton, false);
			AssetBundleManager.Instance.ClearCacheById(UserMonster.MasterMonster.AnimationId);
		}

		// Drops the data asset so that a later PassParams load starts from an empty skeleton.
		skeleton.GetComponent<SkeletonAnimation>().skeletonDataAsset = null;
		skeleton.SetActive(false);
	}
	public override List<ContextEnum> HideModules()
	{
		return new List<ContextEnum>{ContextEnum.MODULE_FOOTER, ContextEnum.MODULE_HEADER};
	}
	private IEnumerator OnShowBackground() 
	{
		// Waits for the end of the frame, then reuses any LWFObject already on each object so that
		// showing the scene again does not add a second component.
		yield return new WaitForEndOfFrame ();
		if (bg_Go.GetComponent<LWFObject> () == null)
		{
			bg_LWF = bg_Go.AddComponent<LWFObject> ();
		}
		else 
		{
			bg_LWF = bg_Go.GetComponent<LWFObject> ();
		}
		if (ef1_round_yellow_GO.GetComponent<LWFObject> () == null) 
		{
			ef1_round_yellow_LWF = ef1_round_yellow_GO.AddComponent<LWFObject> ();
		} 
		else 
		{
			ef1_round_yellow_LWF = ef1_round_yellow_GO.GetComponent<LWFObject> ();
		}
		bg_LWF.Load(resourcePath + bg + "bg", resourcePath + bg, string.Empty, 0, 1, 0, lwfCam);
		// RENTAL waits 4 seconds before the rental object appears; BE_RENTAL and every other
		// status wait 1 second.
		if (rentalType == RentalStatusTypeEnum.RENTAL) 
		{
			yield return new WaitForSeconds (4f);
		} 
		else if (rentalType == RentalStatusTypeEnum.BE_RENTAL) 
		{
			yield return new WaitForSeconds (1f);
		} 
		else 
		{
			yield return new WaitForSeconds (1f);
		}
		rentalGo.SetActive (true);
		// NONE falls back to the RENTAL trigger. The Animator needs triggers whose names match the
		// enum value names exactly.
		if (rentalType != RentalStatusTypeEnum.NONE ) 
		{
			aniRental.SetTrigger (rentalType.ToString ());
		} 
		else 
		{
			aniRental.SetTrigger (RentalStatusTypeEnum.RENTAL.ToString ());
		}
	}
	void destroyLWF()
	{
		// Clears the LWF loader, destroys both LWFObject components, then empties the shared LWF
		// resource cache and unloads unused Unity assets.
		LWFObject.SetLoader (null, null, null);
		DestroyObject (bg_LWF);
		DestroyObject (ef1_round_yellow_LWF);
		LWF.UnityRenderer.ResourceCache.SharedInstance().UnloadAll();
		Resources.UnloadUnusedAssets ();
	}
	public void OnWaitForNextScene()
	{
		StartCoroutine (SwitchScene ());
	}
	IEnumerator SwitchScene()
	{
		// BE_RENTAL goes to the host confirm scene after 1 second and RENTAL to the guest confirm
		// scene after 1.5 seconds. Other statuses wait 1.5 seconds, then open the monster detail
		// if an awake result is pending, or the collection detail if not.
		if (rentalType == RentalStatusTypeEnum.BE_RENTAL) 
		{
			yield return new WaitForSeconds (1f);
			SceneManager.Instance.SwitchState (ContextEnum.SCENE_MONSTER_RENTAL_CONFIRM_HOST,UserMonster);
		} 
		else if (rentalType == RentalStatusTypeEnum.RENTAL) 
		{
			yield return new WaitForSeconds (1.5f);
			SceneManager.Instance.SwitchState (ContextEnum.SCENE_MONSTER_RENTAL_CONFIRM_GUEST,UserMonster);
		} 
		else 
		{
			yield return new WaitForSeconds (1.5f);
			if(CommonLogicManager.Instance.CheckHaveActionAwakeResult())
			{
				SceneManager.Instance.SwitchState (ContextEnum.SCENE_MONSTER_DETAIL,UserMonster);
			}
			else
			{
				SceneManager.Instance.SwitchState (ContextEnum.SCENE_COLLECTION_SCREEN_DETAIL);
			}
		}
	}

	private void AlphaMonsterAt(GameObject go, float from, float to, float time)
	{
		MeshRenderer tempMesh = go.GetComponent<MeshRenderer>();
		SkeletonAnimation tempSkelton = go.GetComponent<SkeletonAnimation>();
		// Does nothing unless the renderer is enabled and skeleton data is loaded. The alpha is
		// only written in the tween's completion callback.
		if(tempMesh.enabled && tempSkelton.skeletonDataAsset != null){ 
			LeanTween.value (go, from, to, time).setOnComplete ((object newVal) => 
				{
					var val = System.Convert.ToSingle (newVal);
					tempSkelton.skeleton.A = val;
				});
		}
	}

	private void OnLoadMonsterImg (string id)
	{
		// The callback assigns the asset and calls Reset to rebuild the skeleton. It then sets
		// full opacity, empties the customshadow slot if it exists, restores the shader name and
		// scales MainMonster.
		AssetBundleManager.Instance.LoadSkeleton (id, (SkeletonDataAsset skeletonAsset) => 
			{

				SkeletonAnimation tempSKeleton = skeleton.GetComponent<SkeletonAnimation>();

				tempSKeleton.skeletonDataAsset = skeletonAsset;
				tempSKeleton.Reset ();
				tempSKeleton.Skeleton.A = 1;
				Spine.Slot customSlot = tempSKeleton.Skeleton.FindSlot("customshadow");
				if (customSlot != null){
					customSlot.Attachment = null;
				}
				tempSKeleton.customShaderName = "Spine/Skeleton";
				CheckScaleMonster();
				
			}, true);

			
	}
	private void CheckScaleMonster()
	{
		// Sets a fixed scale of 77 on all axes, whatever monster was loaded.
		MainMonster.transform.localScale = new Vector3(77,77,77);
	}

	public AppData.UserMonster 	UserMonster 
	{
		get { return _userMonster; }
		set
		{
			_userMonster = value;
		}
	}

	public AudioSource sfx_68;
	public AudioSource sfx_69;
	public AudioSource sfx_70;
	public AudioSource sfx_71;
	public AudioSource sfx_161;

	public void PlaySoundWith(int id)
	{
		// Only ids 68, 69, 70, 71 and 161 play a sound; any other id is ignored.
		switch (id) 
		{
		case 68:
			PlaySFX(sfx_68);
			break;
		case 69:
			PlaySFX(sfx_69);
			break;
		case 70:
			PlaySFX(sfx_70);
			break;
		case 71:
			PlaySFX(sfx_71);
			break;
		case 161:
			PlaySFX(sfx_161);
			break;
		}
	}

	/// <summary>
	/// A null source is skipped. Each caller in this class uses the defaults of no ducking and a
	/// value of 0.5.
	/// </summary>
	private void PlaySFX(AudioSource audioSource, bool isDucking = false, float value = 0.5f)
	{
		if(audioSource != null)
		{
			SoundManager._Instance.PlayWithDucking(audioSource, isDucking, value);
		}
	}

	#endregion
}
