/*
 * Fills the final-result panel of a hero challenge from one DataGSB: the stage title, a clear or
 * game-over image, six bonus score rows and the total. The total either counts up from zero
 * through a LeanTween tween with a sound effect, or is written directly when the shared
 * GuildScoreBattleResult flag says the count-up was already shown. The image loads asynchronously:
 * both images are made transparent first, and the load callback reveals only the one matching
 * IsWin.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using HeroesChallengeConfig = AppData.HeroesChallengeConfig;

public class BattleEndResult : MonoBehaviour
{
    public TextMeshProUGUI Title;
    public BattleScoreView AllWaveScore;
    public BattleScoreView BonusLifeMonster;
    public BattleScoreView CrushingTurnBonus;
    public BattleScoreView ClearTimeBonus;
    public BattleScoreView HighestDamageBonus;
    public BattleScoreView RemainHPbonus;
    public BattleScoreView FinisBonusDifferentMonsterhCritical;
    public BattleScoreView Total;
    public GuildScoreBattleResult GuildScoreBattleResult;
    public long  totalPoint;
    public Image WinImage;
    public Image LoseImage;
    public bool IsWin;
    public string ImageId;
    public float timeWaite =1f;
    public float timePlay = 1f;
  
    /// <summary>
    /// IsWin is stored before the image request because LoadImage reads it when the sprite arrives.
    /// If the config is null, no image load starts and both images keep their current alpha.
    /// </summary>
    public void UpdateData(DataGSB DataGSB)
    {
        Title.text = DataGSB.stageName;
        IsWin = DataGSB.isWin;
        var configEvent = SF.Get<MasterAppSettingService>().GetConfig<HeroesChallengeConfig>();
        if (configEvent != null)
        {
            if (DataGSB.isWin)
            {
                LoadImageEndBattle(configEvent.ImageClearStageId);
            }
            else
            {
                LoadImageEndBattle(configEvent.ImageGameOverId);
            }
        }
        AllWaveScore.UpdateData(DataGSB.HeroChallengeFinalResult.TotalWaveScore);
        BonusLifeMonster.UpdateData(DataGSB.HeroChallengeFinalResult.AliveMonsterPoint);
        CrushingTurnBonus.UpdateData(DataGSB.HeroChallengeFinalResult.CrushingTurnBonus);
        HighestDamageBonus.UpdateData(DataGSB.HeroChallengeFinalResult.HighestDamageBonus);
        RemainHPbonus.UpdateData(DataGSB.HeroChallengeFinalResult.HpBonus);
        FinisBonusDifferentMonsterhCritical.UpdateData(DataGSB.HeroChallengeFinalResult.DifferentMonsterBonus);
        // The count-up runs only once per GuildScoreBattleResult. AnimationShowPoint sets
        // isShowAnimation to true when it ends, so later calls show the final total at once.
        if (!GuildScoreBattleResult.isShowAnimation)
        {
            totalPoint = DataGSB.HeroChallengeFinalResult.TotalScore;
            // The total starts at zero so the tween can count up from there.
            Total.UpdateData(0);
            StartCoroutine("AnimationShowPoint");
        }
        else
        {
            Total.UpdateData(DataGSB.HeroChallengeFinalResult.TotalScore);
        }
    }

    /// <summary>
    /// Waits, then tweens the displayed total from 0 to totalPoint over timePlay seconds. A total
    /// below 10 shortens the first wait, so 4 points waits 0.4 s. A zero total skips the tween and
    /// waits one frame. Both paths end by marking the animation as shown and hiding BlockScreen.
    /// </summary>
    IEnumerator AnimationShowPoint()
    {
        if (totalPoint != 0)
        {
            timeWaite = 1;
            //if have score play sounds
            if (totalPoint < 10)
            {
                timeWaite = totalPoint/10f;
            }
            yield return new WaitForSeconds(timeWaite);
            // The sound starts only for a positive total, and OnComplete stops it when the tween
            // finishes.
            if (totalPoint > 0)
            {
                GuildScoreBattleResult.PlaySoundEffect();
            }
            LeanTween.value(gameObject, 0, totalPoint, timePlay).setOnUpdate(UpdateTotal).setOnComplete(OnComplete);
			// Waiting the tween's own length means the flag and the screen unblock follow the
			// count-up rather than its start.
			yield return new WaitForSeconds(timePlay);
		}
        else
        {
            yield return null;
        }
        GuildScoreBattleResult.isShowAnimation = true;
        GuildScoreBattleResult.BlockScreen.SetActive(false);
    }

    void OnComplete()
    {
        GuildScoreBattleResult.StopSoundEffect();
    }

    private void UpdateTotal(float val)
    {
        // Tween values are floats, and the cast truncates them, so 12.7 is shown as 12.
        long score = (long) val;
        Total.UpdateData(score);
    }

    /// <summary>
    /// Both images go fully transparent with their RGB kept. TextureTipManager is then asked for
    /// the sprite, with LoadImage as the callback.
    /// </summary>
    public void LoadImageEndBattle(string imageId)
    {
        WinImage.color = new Color(WinImage.color.r, WinImage.color.g, WinImage.color.b, 0);
        LoseImage.color = new Color(LoseImage.color.r, LoseImage.color.g, LoseImage.color.b, 0);
        TextureTipManager.Instance.LoadResourceToSprite(imageId, LoadImage);
    }

    /// <summary>
    /// A null sprite leaves both images transparent.
    /// </summary>
    public void LoadImage(Sprite sprite)
    {
        if (sprite != null)
        {
            if (IsWin)
            {
                WinImage.sprite = sprite;
                WinImage.color = new Color(WinImage.color.r, WinImage.color.g, WinImage.color.b, 1);
            }
            else
            {
                LoseImage.sprite = sprite;
                LoseImage.color = new Color(LoseImage.color.r, LoseImage.color.g, LoseImage.color.b,1);
            }
        }
    }
}
