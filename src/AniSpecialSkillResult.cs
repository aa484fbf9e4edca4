/*
 * Plays a skill result animation by firing the trigger named after the enum value.
 */
using UnityEngine;

public class AniSpecialSkillResult : MonoBehaviour
{
    public enum StatusResult { WIN, LOSE, DRAW };

    private Animator animator;

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    public void setType(StatusResult status)
    {
        // Calls before Start or on an uninitialized animator are ignored.
        if(animator != null && animator.isInitialized)
        {
            animator.SetTrigger(status.ToString());
        }
    }
}
