/*
 * Hands a child object its parent's dialog controller and shows the close button at start.
 */
using Battle;
using UnityEngine;

public class CallEventFromDialogIntro : MonoBehaviour
{
    public DialogIntroGameViewModel MainController;
    void Start()
    {
        // Only when unassigned; the parent must also carry this component.
        if (MainController == null)
        {
            this.MainController = gameObject.transform.parent.GetComponent<CallEventFromDialogIntro>().MainController;
            this.MainController.OnShowBtnClose();
        }
    }

    public void ActionAfterDoneAnim()
    {
        if (this.MainController != null)
        { 
        }
    }


}
