/*
 * Asks the SceneManager singleton to switch to the configured context, either plainly or through
 * SwitchStateWithRef.
 */
using UnityEngine;

public class SwitchScene : BetterBehaviour
{
    [SerializeField]
    public ContextEnum SceneContextEnum;

    public void SwitchNow()
    {
        SceneManager.Instance.SwitchState(SceneContextEnum);
    }

    public void SwitchWithRef()
    {
        SceneManager.Instance.SwitchStateWithRef(SceneContextEnum);
    }
}
