/*
 * Wraps an effect object for NsEffectManager: Awake and Stop clear isPlaying and call
 * SetReplayEffect, while ResetPlay sets it and calls RunReplayEffect.
 */
using UnityEngine;

using Battle;

[BasicView]
public class PlayFx : BetterBehaviour
 {
	public bool isPlaying;

	void Awake()
	{
		this.isPlaying = false;
		NsEffectManager.SetReplayEffect (gameObject);
	}
	
	// update to false
	[Show]
	public void Stop()
	{
		this.isPlaying = false;
		NsEffectManager.SetReplayEffect (gameObject);
	}
	
	// update to true
	[Show]
	public void ResetPlay()
	{
		this.isPlaying = true;
		NsEffectManager.RunReplayEffect(gameObject, true);
	}
}
