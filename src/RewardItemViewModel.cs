using UnityEngine;
using Foundation.Databinding.View;
using Foundation.Databinding.Model;

/// <summary>
/// Empty behaviour with no logic.
/// </summary>
public class RewardItemViewModel : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
