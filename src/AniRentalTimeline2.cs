/*
 * Handles the same timeline event names as AniRentalTimeline but plays its own assigned
 * AudioSources. OnEndOfFrame does nothing, and ShowStoneBeRental plays a SoundManager enum sound
 * instead of sfx_69.
 */
using UnityEngine;

public class AniRentalTimeline2 : MonoBehaviour
{
	public AudioSource sfx_68;

	public AudioSource sfx_69;

	public AudioSource sfx_70;

	public AudioSource sfx_71;

	public AudioSource sfx_161;

	public void OnEndOfFrame()
	{
	}

	public void ShowMonsterRental()
	{
		PlaySoundWith(71);
	}

	public void ShowStoneRental()
	{
		PlaySoundWith(70);
	}

	public void ShowStoneBeRental()
	{
		SoundManager._Instance.PlaySFX(SoundTypeEnum.ARENA_TRAINING_CHARLESS_SLIDE_OUT, null, false);
	}

	public void ShowMonsterBeRental()
	{
		PlaySoundWith(68);
	}

	public void FlyStone()
	{
		PlaySoundWith(161);
	}

	/// <summary>
	/// Each id plays the field with the matching suffix. Any other id is ignored, and unassigned
	/// sources are skipped by PlaySFX.
	/// </summary>
	public void PlaySoundWith(int id)
	{
		switch (id)
		{
		case 68:
			PlaySFX(sfx_68, false, 0.5f);
			break;
		case 69:
			PlaySFX(sfx_69, false, 0.5f);
			break;
		case 70:
			PlaySFX(sfx_70, false, 0.5f);
			break;
		case 71:
			PlaySFX(sfx_71, false, 0.5f);
			break;
		case 161:
			PlaySFX(sfx_161, false, 0.5f);
			break;
		}
	}

	private void PlaySFX(AudioSource audioSource, bool isDucking = false, float duckValue = 0.5f)
	{
		if (audioSource != null)
		{
			SoundManager._Instance.PlayWithDucking(audioSource, isDucking, duckValue);
		}
	}
}
