/*
 * Shows the all-season arena top player list and handles leaving it. Awake shows loading and asks
 * ArenaService for the list. Its callback fills ListUserTop one entry per frame, scrolls to the
 * top on the first fill, then marks the screen ready and hides loading.
 */
using System.Collections;
using System.Collections.Generic;

using AppData;
using Foundation.Databinding;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using UI;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class SceneTop1GachiViewModel : SceneContext {

    ArenaService ArenaService = SF.Get<ArenaService>();
    ArenaOfflineService ArenaOfflineService = SF.Get<ArenaOfflineService>();
    public ObservableCollection<ArenaRanking> ListUserTop = new ObservableCollection<ArenaRanking>();
    public ScrollRect scrollRect;
    private bool isReadyShow = false;
    private bool isFirstTime = true;
    protected override FooterButtonType ActiveFooterButton {
        get { return FooterButtonType.HOME; }
    }
    public override bool IsReadyShow {
        get { return isReadyShow; }
    }

    protected override void Awake() {
        base.Awake();
        OnBtnBackClick += OnClickBack;
        SceneManager.Instance.ShowLoading();
        // The result arrives through GetListTop, which starts the fill coroutine.
        ArenaService.GetTopAllSeason(GetListTop);
    }

    public override void BeforeShow() {
        BackGround = ArenaService.GetArenaBg();
        base.BeforeShow();
    }


    public void GetListTop(List<ArenaRanking> tempList) {
        StartCoroutine(DelayCreateData(tempList));
    }

    /// <summary>
    /// Clears before filling, so a repeated callback replaces the list rather than appending to it.
    /// </summary>
    private IEnumerator DelayCreateData(List<ArenaRanking> tempList) {
        ListUserTop.Clear();
        foreach (ArenaRanking item in tempList) {
            ListUserTop.Add(item);
            yield return null;
        }
        if (isFirstTime) {
            // 1 is the top of a ScrollRect; only the first fill resets the position.
            scrollRect.verticalNormalizedPosition = 1f;
            isFirstTime = false;
        }
        isReadyShow = true;
        SceneManager.Instance.HideLoading();
    }

    /// <summary>
    /// Opens the achievement dialog only when the bound item is an ArenaRanking.
    /// </summary>
    public void OnDetailsClick(BindingContext data) {
        ArenaRanking ranking = data.DataInstance as ArenaRanking;
        if (ranking != null) {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ARENA_ACHIEVEMENT, null, ranking);
        }
    }

    #region Button Click
    
    /// <summary>
    /// Goes to online arena mode while its season is running (neither NON_SEASON nor REWARD_TIME),
    /// else to offline arena mode under the same rule, else to My Page; the cancel sound plays in
    /// every case when SoundManager exists.
    /// </summary>
    public void OnClickBack() {
        ArenaSeasonTime outDeadTime = ArenaService.GetArenaSeasonTime();
        if (outDeadTime != ArenaSeasonTime.NON_SEASON && outDeadTime != ArenaSeasonTime.REWARD_TIME) {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHI_MODE);
        }
        else {
            ArenaSeasonTime offlinedeadTime = ArenaOfflineService.GetArenaSeasonTime();
            if (offlinedeadTime != ArenaSeasonTime.NON_SEASON && offlinedeadTime != ArenaSeasonTime.REWARD_TIME) {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHI_MODE_OFFLINE);
            }
            else {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
            }
        }
        if (SoundManager._Instance != null) {
            SoundManager._Instance.PlayCancel();
        }
    }

    public void OnClickSwitchToRanking() {
        // Opens the season ranking selector, telling it the request comes from this top 1 screen.
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ARENA_SELECT_SEASON_RANKING, null, FromSceneTypeEnum.SCENE_ARENA_TOP1);
    }
    #endregion
}
