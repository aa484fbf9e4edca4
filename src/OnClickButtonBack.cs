/*
 * Back button handler that returns to the previous state, or switches to SceneContextEnum when
 * that is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnClickButtonBack : BetterBehaviour {
    [SerializeField] public ContextEnum SceneContextEnum;

    public void OnClickBack() {
        if (SceneContextEnum == ContextEnum.NONE)
            SceneManager.Instance.SwitchBackState();
        else
            SceneManager.Instance.SwitchStateWithRef(SceneContextEnum, null);
    }
}
