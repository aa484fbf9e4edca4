/*
 * DataGSB carries the data for one carousel page: flags, names, and either a wave result or a
 * final result. WavePoint fills the per-wave rows from HeroChallengeWaveResult, plus two optional
 * running-total rows from HeroChallengeFinalResult when those views are assigned. It fades the
 * panel in and out by tweening the CanvasGroup alpha.
 */
using TMPro;
using UnityEngine;

public class DataGSB
{
    public bool isFinal;
    public bool isWin;
    public string stageName;
    public string wave;
  
    /// <summary>
    /// Final pages read this field; wave pages read the wave result, and also read this one when
    /// the total rows are assigned.
    /// </summary>
    public Battle.HeroChallengeFinalResult HeroChallengeFinalResult;
    public Battle.HeroChallengeWaveResult HeroChallengeWaveResult;
}

public class WavePoint : MonoBehaviour
{
    public TextMeshProUGUI WaveTitle;
    public BattleScoreView BattleScore;
    public BattleScoreView BattleItemBonus;
    public BattleScoreView OverSkill;
    public BattleScoreView FourthFinish;
    public BattleScoreView FinishCoop;
    public BattleScoreView FinishSpecialSkill;
    public BattleScoreView FinishCritical;
    public BattleScoreView WaveTotalScore;
    public BattleScoreView Total;
    public BattleScoreView TotalScore;
    public CanvasGroup CanvasGroup;
    public float timeShow;

    /// <summary>
    /// Sets the default fade length to 0.25 seconds.
    /// </summary>
    public WavePoint(){
        timeShow = 0.25f;
    }

    public void UpdateData(DataGSB DataGSB)
    {
        WaveTitle.text = string.Format(GameDefine.WAVE_SCORE_BATTLE, DataGSB.stageName, DataGSB.HeroChallengeWaveResult.WaveId);
        BattleScore.UpdateData(DataGSB.HeroChallengeWaveResult.BattleScore);
        BattleItemBonus.UpdateData(DataGSB.HeroChallengeWaveResult.BattleItemBonus);
        OverSkill.UpdateData(DataGSB.HeroChallengeWaveResult.OverKillBonus);
        FourthFinish.UpdateData(DataGSB.HeroChallengeWaveResult.FourthPlayerFinishBonus);
        FinishCoop.UpdateData(DataGSB.HeroChallengeWaveResult.CoopFinishPoint);
        FinishSpecialSkill.UpdateData(DataGSB.HeroChallengeWaveResult.SpecialSkillFinishBonus);
        FinishCritical.UpdateData(DataGSB.HeroChallengeWaveResult.CriticalFinishBonus);
        WaveTotalScore.UpdateData(DataGSB.HeroChallengeWaveResult.TotalScore);
        // The total rows are optional. Unassigned views are skipped, and HeroChallengeFinalResult
        // is read only for assigned ones.
        if (Total != null)
        {
            Total.UpdateData(DataGSB.HeroChallengeFinalResult.TotalWaveScore);
        }
        if (TotalScore != null)
        {
            TotalScore.UpdateData(DataGSB.HeroChallengeFinalResult.TotalScore);
        }
    }

    public void ShowWavePoint()
    {
        LeanTween.value(gameObject, 0, 1, timeShow).setOnUpdate(UpdateAlpha);
    }

    public void HideWavePoint()
    {
        LeanTween.value(gameObject, 1, 0, timeShow).setOnUpdate(UpdateAlpha);
    }

    /// <summary>
    /// The tween callback for both fades. Without a CanvasGroup, the fades change nothing.
    /// </summary>
    void UpdateAlpha(float val)
    {
        if (CanvasGroup != null)
        {
            CanvasGroup.alpha = val;
        }
    }
}
