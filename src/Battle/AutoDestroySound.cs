using System.Collections;
using AppData;
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// A one-shot sound (a voice, a skill effect sound) played from an object of its own under a
	/// parent: the clip is fetched for the sound id, played through SoundManager (volume and
	/// mute apply), and the object removes itself when the clip ends.
	/// </summary>
	public class AutoDestroySound : MonoBehaviour
	{
		AudioSource source;

		public static AutoDestroySound Play(string soundId, Transform parent)
		{
			if (string.IsNullOrEmpty(soundId))
			{
				return null;
			}
			MasterSound sound = CRUDFactory.GetCRUDByModel<MasterSound>().FindById(soundId);
			if (sound == null || sound.MasterResource == null)
			{
				return null;
			}
			GameObject go = new GameObject("Sound_" + soundId);
			if (parent != null)
			{
				go.transform.SetParent(parent, false);
			}
			AutoDestroySound auto = go.AddComponent<AutoDestroySound>();
			auto.source = go.AddComponent<AudioSource>();
			WWWAudioService.GetAudioClip(sound.MasterResource, (id, clip) =>
			{
				if (auto == null)
				{
					return;
				}
				if (clip == null)
				{
					Destroy(auto.gameObject);
					return;
				}
				auto.source.clip = clip;
				auto.StartCoroutine(auto.PlayAndDestroy());
			}, (resume, error, message) =>
			{
				Logger.Log("AutoDestroySound " + soundId + " failed: " + message);
				if (auto != null)
				{
					Destroy(auto.gameObject);
				}
			});
			return auto;
		}

		IEnumerator PlayAndDestroy()
		{
			if (SoundManager._Instance != null)
			{
				SoundManager._Instance.PlayWithDucking(source, false, 1f);
			}
			else
			{
				source.Play();
			}
			yield return null;
			while (source != null && source.isPlaying)
			{
				yield return null;
			}
			Destroy(gameObject);
		}
	}
}
