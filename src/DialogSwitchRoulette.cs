/*
 * Drives a dialog that shows one of several content panels and lets the player flip the battle's
 * player roulette left or right, then close it. Each flip locks every button until the roulette's
 * switch effect reports completion. After that, only the opposite direction and OK are re-enabled,
 * so the player alternates. Closing runs the stored callback at most once and destroys the dialog.
 */
using System;
using TMPro;

using BriteLix;
using UnityEngine;
using UnityEngine.UI;

public class DialogSwitchRoulette : ReferSingleton<DialogSwitchRoulette>
{
    public GameObject[] contents;
    Action callback;

    public Button leftButton;
    public Button rightButton;
    public Button okButton;

    /// <summary>
    /// Activates only the panel at index, and an index outside contents throws. Right starts
    /// disabled, so the first flip has to be left.
    /// </summary>
    public void Init(int index, Action callback)
    {
        contents[index].SetActive(true);
        this.callback = callback;
        rightButton.interactable = false;
    }

    public void OnClickLeft()
    {
        // All buttons are locked before the effect starts, so another click cannot start a second
        // switch while this one plays.
        DisableButton();
        Ref.Battle().battleUI.playerRoulette.SwitchEffect(false, ()=> {
            rightButton.interactable = true;
            okButton.interactable = true;
        });
    }

    private void DisableButton()
    {
        leftButton.interactable = false;
        rightButton.interactable = false;
        okButton.interactable = false;
    }

    public void OnClickRight()
    {
        DisableButton();
        Ref.Battle().battleUI.playerRoulette.SwitchEffect(true, () => {
            leftButton.interactable = true;
            okButton.interactable = true;
        });
    }

    public void OnClickClose()
    {
        // The callback is cleared after it runs, so a repeated close does not fire it again.
        if(callback != null)
        {
            callback();
            callback = null;
        }
        GameUtil.DestroyObj(gameObject, false);
    }
}
