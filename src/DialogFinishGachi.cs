/*
 * Dialog whose OK button hides it and switches to SCENE_MYPAGE.
 */
using AppData;
using UnityEngine;
using UI;

public class DialogFinishGachi : DialogContext {
    public DialogFinishGachi() {
    }

    public void OnOK() {
        Hide();
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
    }
}
