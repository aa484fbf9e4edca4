/*
 * Arena result main screen; it keeps inherited result behaviour but skips the bonus-time
 * animation.
 */
using UnityEngine;
using AppData;

#region RESULT_MAIN

public class SceneArenaResultMainViewModel : SceneArenaResultViewModel
{
    public override void animBonusTime()
    {
    }
}

#endregion RESULT_MAIN
