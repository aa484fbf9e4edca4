/*
 * Each frame sets the attached particle system's start size to the magnitude of the transform's
 * world scale, so a scale of (1,1,1) gives about 1.73, not 1.
 */
using UnityEngine;

public class ParticalScaling : MonoBehaviour
{
	public ParticleSystem particleSystem;

	void Start()
	{
		particleSystem = GetComponent<ParticleSystem>();
	}

	void Update()
	{
		particleSystem.startSize = transform.lossyScale.magnitude;
	}
}
