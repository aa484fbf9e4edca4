/*
 * Returns the game to its start scene after a reset. Awake logs the screen and starts a coroutine
 * that shows loading and runs the reset manager's delayed reset to completion. The coroutine then
 * reinitializes Loom and loads the start-game level by name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BriteLix;

public class ResetGameRealScene : BaseRealScene
{
    #region Methods
    protected override void Awake()
    {
        base.Awake();
        // With the wide-screen flag set, the canvas scales by width alone.
        if (GameUtil.bIsIphoneX_Resolution)
        {
            Scaler.matchWidthOrHeight = 0.0f;
        }
        GoogleAnalyticHelper.getInstance().LogScreen(RealSceneDefine.RESET_GAME.ToUpper());
        StartCoroutine(ResetAll());
    }

    private IEnumerator ResetAll()
    {
        yield return null;
        UILoading.Show(true);
        // The frame yield and the short wait let the loading UI draw before the reset work begins.
        yield return new WaitForSeconds(0.1f);
        yield return StartCoroutine(BriteLix.ResetManager.DelayReset());
        Loom.Initialize();
        yield return null;
        UnityEngine.Application.LoadLevel(RealSceneDefine.START_GAME);

    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
    }
    #endregion
}
