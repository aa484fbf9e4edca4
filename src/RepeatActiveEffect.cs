/*
 * While enabled, restarts a coroutine that calls playFx.ResetPlay every interval seconds; stopping
 * it by name first prevents two loops after re-enabling.
 */
using UnityEngine;

public class RepeatActiveEffect : MonoBehaviour
{
	public PlayFx playFx;
	public float interval = 1f;	//全部エフェクトが流れる間隔

	void OnEnable()
	{
		if ( playFx != null )
		{
			string methodName = "Repeat";
			StopCoroutine( methodName );
			StartCoroutine( methodName );
		}
	}

	System.Collections.IEnumerator Repeat()
	{
		while ( true )
		{
			playFx.ResetPlay();
			yield return new WaitForSeconds( interval );
		}
	}
}
