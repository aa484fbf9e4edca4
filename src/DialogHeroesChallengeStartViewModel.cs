/*
 * The dialog shown when a hero challenge starts. PassParams supplies an animation prefab id, a
 * session id and the label text. After the dialog shows, it loads the prefab from asset bundles,
 * plays it with a sound effect, fades in the session label, and only then lets a tap close it and
 * store the session id in preferences. Background music stops during the animation and the home
 * music restarts afterwards; the instance and its bundle cache are released on hide.
 */
using System.Collections.Generic;
using AppData;
using Battle;
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class DialogHeroesChallengeStartViewModel : DialogContext {

// Please declare your Name of member variables according to this pattern
	// private    	type 		srcName
	#region binding variableName
	private bool _isShowCanTap;
	#endregion

	#region binding Property
	public bool IsShowCanTap {
		get{ return _isShowCanTap; }
		set{ _isShowCanTap = value;NotifyProperty ("IsShowCanTap", _isShowCanTap);}
	}
	#endregion
	public GameObject AniamtionParent;
	private GameObject current;
	public AudioSource se_AudioSource;

	public float timePlayAnimation = 0;
	public TextMeshPro session;

	private string AniamtionId;
	private string SessionId;

	/// <summary>
	/// Destroys any instance left from an earlier show. The ids and label change only when exactly
	/// three arguments arrive; otherwise the previous values stay. The label starts transparent and
	/// taps start disabled.
	/// </summary>
	public override void PassParams(params object[] args){
		base.PassParams (args);
		if (current != null) {
			GameObject.Destroy (current);
		}
		if (args != null && args.Length == 3) {
			AniamtionId = args[0].ToString();
			SessionId = args[1].ToString();
			session.text = args[2].ToString();

		}
		 
		Session ();
		UpdateColor (0);
		IsShowCanTap = false;
	}

	public override void AfterShow ()
	{
		base.AfterShow ();
		SoundManager._Instance.StopBGM ();
		// The coroutine starts from the load callback, so it runs only once the prefab load
		// reports back.
		AssetBundleManager.Instance.LoadPrefab(AniamtionId,(GameObject go) => {
			StartCoroutine(WaitePlayAnimation(go));
		});

	}

	/// <summary>
	/// The loaded prefab is deactivated before cloning, so the clone is parented and positioned
	/// under AniamtionParent before it becomes active. A null prefab skips the animation and sound
	/// and goes straight to the label fade.
	/// </summary>
	IEnumerator WaitePlayAnimation(GameObject go){

		if (go != null) {
			go.SetActive (false);
			current = GameObject.Instantiate (go);
			current.transform.SetParent (AniamtionParent.transform, false);
			current.transform.localPosition = Vector3.zero;
			current.SetActive (true);

			yield return null;

			// Waits for the sound to load into se_AudioSource, and plays it only if a clip was
			// set.
			yield return StartCoroutine (SoundManager._Instance.WaitLoadSound (se_AudioSource));
			if (se_AudioSource.clip != null) {
				se_AudioSource.outputAudioMixerGroup = SoundManager._Instance.sfxNormal;
				se_AudioSource.Play ();
			}
			yield return new WaitForSeconds (2.2f);
		}
		LeanTween.value (gameObject, 0, 1, 0.25f).setOnUpdate (UpdateColor);
		// With a loaded prefab, this wait plus the earlier 2.2 s comes to timePlayAnimation + 0.5
		// s after the clone appears. For example, timePlayAnimation 3 gives a further 1.3 s here.
		yield return new WaitForSeconds (timePlayAnimation+0.5f-2.2f);
		SoundManager._Instance.PlayBgmHome ();
		IsShowCanTap = true;
	}

	public override void AfterHide ()
	{
		base.AfterHide ();
		AssetBundleManager.Instance.ClearCacheById (AniamtionId);
		if (current != null) {
			GameObject.Destroy (current);
		}
	}

	/// <summary>
	/// Taps before the animation sequence finishes are ignored. An empty session id closes the
	/// dialog without writing a preference.
	/// </summary>
	public void OnTap(){
		if (IsShowCanTap) {
			if (!string.IsNullOrEmpty (SessionId)) {
				SF.Get<UserPreferenceService> ().SetString (GameDefine.START_SESSION_HEROES_CHALLENGE, SessionId);
			}

			DialogCallBack (0);
		}

	}

	public void Session()
	{
	}

	/// <summary>
	/// LeanTween calls this with values from 0 to 1 to fade only the label's alpha.
	/// </summary>
	public void UpdateColor(float val){
		session.color = new Color (session.color.r, session.color.g, session.color.b, val);
	}
}
