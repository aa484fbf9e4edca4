/*
 * Every frame, copies the target's world rotation onto this object while a target is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class FollowRotation : MonoBehaviour
{
    public GameObject target;
	void Update ()
	{
	    if (target != null)
	    {
            transform.rotation = target.transform.rotation;

	    }
	}
}
