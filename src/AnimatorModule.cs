/*
 * A component whose Start, Update and TestF methods are all empty, so attaching it adds no
 * behaviour.
 */
using UnityEngine;

public class AnimatorModule : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	public void TestF()
	{
	}
}
