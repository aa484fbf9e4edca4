/*
 * Dialog that plays a login stamp animation built from a prefab copy under contentHolder.
 * BeforeShow hides both buttons, creates the copy, passes it the stored args and subscribes to its
 * actionButton event, which controls when OK appears. BeforeHide unsubscribes, and then AfterHide
 * destroys the copy. If the prefab is missing, or the copy has no AniLoginStamp, the dialog closes
 * at once.
 */
using Foundation.Databinding.View;
using UnityEngine;

[BasicView]
public class DialogLoginStampViewModel : DialogContext {

    public GameObject btnOk;
    public GameObject btnCheat;
    public GameObject contentHolder;
    public GameObject loginStampContent;
    GameObject aniContent;
    AniLoginStamp aniLoginStamp;
    object[] _args;

    public DialogLoginStampViewModel()
    {

    }

    public override void PassParams(params object[] args)
    {
        // Skips base.PassParams. Null or empty args keep the arguments from an earlier call.
        if (args != null && args.Length > 0) _args = args;
    }

    public override void BeforeShow()
    {
        base.BeforeShow();

        Battle.Utils.ActiveObject(btnOk, false);
        Battle.Utils.ActiveObject(btnCheat, false);

        if (loginStampContent != null)
        {
            aniLoginStamp = null;
            // A fresh copy is made on each show. AfterHide destroys the one from the last show.
            aniContent = Instantiate(loginStampContent);
            aniContent.transform.SetParent(contentHolder.transform);
            // Resets scale and position after reparenting, because SetParent keeps the world
            // transform by default.
            aniContent.transform.localScale = Vector3.one;
            aniContent.transform.localPosition = Vector3.zero;
            Battle.Utils.ActiveObject(aniContent, true);
            aniLoginStamp = aniContent.GetComponent<AniLoginStamp>();
            if (aniLoginStamp != null)
            {
                aniLoginStamp.actionButton += ActionButton;
                aniLoginStamp.PassParams(_args);
                // The cheat button appears only when the animation reports cheat mode.
                Battle.Utils.ActiveObject(btnCheat, aniLoginStamp.isCheat);
            }
            else
            {
                DialogCallBack(0);
            }
            // Applied to the new copy in both the success and the immediate-close case.
            GameUtil.FixMaterialShaderForTMPro(aniContent);
        }
        else
        {
            DialogCallBack(0);
        }
    }

    public override void AfterHide()
    {
        base.AfterHide();
        if (aniContent != null)
        {
            GameUtil.DestroyObj(aniContent, false);
        }
    }

    public override void BeforeHide()
    {
        base.BeforeHide();

        if (aniLoginStamp != null)
        {
            // Unsubscribes before hiding, so the old copy can no longer toggle OK once it is gone.
            aniLoginStamp.actionButton -= ActionButton;
            aniLoginStamp.BeforeHide();
        }
    }

    public void OnClickOk()
    {
        DialogCallBack(0);
    }

    /// <summary>
    /// Follows the animation: the OK button is visible only while the animation passes true.
    /// </summary>
    void ActionButton(bool isActive)
    {
        Battle.Utils.ActiveObject(btnOk, isActive);
    }

    public void OnCheat()
    {
        if (aniLoginStamp != null)
        {
            aniLoginStamp.CheatNextDay();
        }
    }
}
