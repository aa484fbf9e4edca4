/*
 * Dialog whose OK button only hides it.
 */
using UnityEngine;
using Battle;

[BasicView]
public class DialogMulti2UserReady : DialogTimeScaleContext 
{
    public void OnClickOK()
    {
        Hide();
    }
}
