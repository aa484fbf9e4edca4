/*
 * Applies sortingLayerID, only when it is 0 or more, and rendererSorting to every Renderer under
 * this object, including inactive ones. Particle system renderers then get particleSystemSorting.
 * This runs in Awake and again on the first Update, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetSortingLayer : MonoBehaviour{
    public int sortingLayerID = -1;
	public int rendererSorting;
	public int particleSystemSorting;
	
	private bool isSet;
	
	private void SetSorting()
	{
		var renderers = GetComponentsInChildren<Renderer>(true);
		foreach (var renderer in renderers)
		{
            if(sortingLayerID >= 0)
            {
                renderer.sortingLayerID = sortingLayerID;
            }
			renderer.sortingOrder = rendererSorting;
		}
		
		var particleSystems = GetComponentsInChildren<ParticleSystem>(true);
		foreach (var particleSystem in particleSystems)
		{
            if (sortingLayerID >= 0)
            {
                // Particle system renderers were already set by the first loop, so this loop
                // overwrites their order with particleSystemSorting.
                particleSystem.GetComponent<Renderer>().sortingLayerID = sortingLayerID;
            }
            particleSystem.GetComponent<Renderer>().sortingOrder = particleSystemSorting;
		}
	}
	
	private void Awake()
	{
		SetSorting();
	}
	
	private void Update()
	{
		if (! isSet)
		{
			isSet = true;
			SetSorting();
		}
	}
}
