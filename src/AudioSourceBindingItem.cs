/*
 * Serializable pair that binds one SoundTypeEnum value to one Unity AudioSource.
 */
using System;
using UnityEngine;

[Serializable]
internal struct AudioSourceBindingItem
{
	public SoundTypeEnum soundType;

	public AudioSource audioSource;
}
