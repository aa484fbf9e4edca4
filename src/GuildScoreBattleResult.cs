/*
 * Drives the guild score battle result screen, a scene context that hides the header and footer.
 * PassParams unpacks the battle result, win flag, stage name, an optional previous score and an
 * optional character list. It then starts InitLoopScroll, which fills LoopScrollGSB with one
 * summary row plus one row per wave, and raises IsReadyShow a frame later. BeforeShow blocks the
 * screen and zeroes Alpha. AfterShow starts two self-restarting coroutines that tween LocalXValue
 * and AlPhaBadge; AfterHide stops them, then releases the background and cached textures. Each
 * property setter publishes its new value through NotifyProperty under the property's own name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using AppData;

public class GuildScoreBattleResult : SceneContext
{
    /// <summary>
    /// Reset to false in BeforeLoad; nothing else in this class reads or sets it.
    /// </summary>
    public bool isShowAnimation = false;
	public GameObject BlockScreen;
	/// <summary>
	/// These three high-score objects are hidden on every PassParams and shown only when the new
	/// total beats the previous score.
	/// </summary>
	public GameObject UpdateHightScore1;
	public GameObject UpdateHightScore2;
	public GameObject UpdateHightScore3;

    private float _alpha;
    /// <summary>
    /// Set to 0 in BeforeShow and back to 1 in AfterShow, so bound views start hidden and appear
    /// once showing completes.
    /// </summary>
    public float Alpha
    {
        get
        {
            return _alpha;
        }
        set
        {
            _alpha = value;
            NotifyProperty("Alpha", _alpha);
        }
    }


    protected override FooterButtonType ActiveFooterButton { get { return FooterButtonType.HOME; } }
    public override List<ContextEnum> HideModules()
    {
        return new List<ContextEnum> { ContextEnum.MODULE_HEADER, ContextEnum.MODULE_FOOTER };
    }

    public LoopScrollGSB LoopScrollGSB;
    public LoadImageBG loadImageBG;

    /// <summary>
    /// Stays false while InitLoopScroll is pending; becomes true at once when PassParams gets fewer
    /// than three arguments.
    /// </summary>
    private bool _isReadyShow;
    public override bool IsReadyShow
    {
        get
        {
            return _isReadyShow;
        }
    }

    /// <summary>
    /// Large image ids of the four battle characters, also used by AfterHide to clear texture
    /// caches; they are left unchanged when PassParams does not receive exactly four characters.
    /// </summary>
    private string _imageMonster1;
    public string ImageMonster1
    {
        get
        {
            return _imageMonster1;
        }
        set
        {
            _imageMonster1 = value;
            NotifyProperty("ImageMonster1", _imageMonster1);
        }
    }

    private string _imageMonster2;
    public string ImageMonster2
    {
        get
        {
            return _imageMonster2;
        }
        set
        {
            _imageMonster2 = value;
            NotifyProperty("ImageMonster2", _imageMonster2);
        }
    }

    private string _imageMonster3;
    public string ImageMonster3
    {
        get
        {
            return _imageMonster3;
        }
        set
        {
            _imageMonster3 = value;
            NotifyProperty("ImageMonster3", _imageMonster3);
        }
    }

    private string _imageMonster4;
    public string ImageMonster4
    {
        get
        {
            return _imageMonster4;
        }
        set
        {
            _imageMonster4 = value;
            NotifyProperty("ImageMonster4", _imageMonster4);
        }
    }

    /// <summary>
    /// -1 means no previous score was passed, which suppresses the high-score check.
    /// </summary>
    private int scoreOld;

    public override void BeforeLoad()
    {
        base.BeforeLoad();
        isShowAnimation = false;
    }
    /// <summary>
    /// Expected args: [0] HeroChallengeFinalResult, [1] bool win flag, [2] stage name (via
    /// ToString), optional [3] int previous score, optional [4] List&lt;Battle.Character&gt;; the
    /// direct casts throw if these types differ.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        _isReadyShow = false;
		scoreOld = -1;

		// Hidden before evaluation so badges from an earlier result never carry over.
		UpdateHightScore1.SetActive(false);
		UpdateHightScore2.SetActive(false);
		UpdateHightScore3.SetActive(false);

        if (args != null && args.Length >= 3)
        {
			if (args.Length >= 4)
			{
				scoreOld = (int)args[3];
			}

            if (args.Length >= 5)
            {
                List<Battle.Character> ListCharacters = (List<Battle.Character>)args[4];
                // Only an exact count of four fills the images; any other count or a null list
                // keeps the previous ids.
                if (ListCharacters != null && ListCharacters.Count == 4)
                {
                    ImageMonster1 = ListCharacters[0].userMonster.LargeImageId;
                    ImageMonster2 = ListCharacters[1].userMonster.LargeImageId;
                    ImageMonster3 = ListCharacters[2].userMonster.LargeImageId;
                    ImageMonster4 = ListCharacters[3].userMonster.LargeImageId;
                }
            }
            
            StartCoroutine(InitLoopScroll((Battle.HeroChallengeFinalResult)args[0], (bool)args[1], args[2].ToString()));
        }
        else
        {
            _isReadyShow = true;
        }
        // Opens the help page automatically until the preference flag is true; the flag defaults
        // to false when unset.
        if (!SF.Get<UserPreferenceService>().GetBool(GameDefine.HELP_BOX_HEROES_CHALLENGE_SCORE_RESULT, false))
        {
            OnClickHelp();
        }
    }

    /// <summary>
    /// Builds the list with the summary row first, then wave rows numbered from 1; for three waves
    /// that gives four rows: final, "1", "2", "3".
    /// </summary>
    private IEnumerator InitLoopScroll(Battle.HeroChallengeFinalResult HeroChallengeFinalResult, bool isWin, string stageName)
    {
        if(HeroChallengeFinalResult != null)
        {
            List<DataGSB> listDatas = new List<DataGSB>();

            DataGSB item = new DataGSB();
            item.isFinal = true;
            item.isWin = isWin;
            item.stageName = stageName;
            item.HeroChallengeFinalResult = HeroChallengeFinalResult;
            listDatas.Add(item);

            if(HeroChallengeFinalResult.WaveResults != null && HeroChallengeFinalResult.WaveResults.Count > 0)
            {
                for (int i = 0; i < HeroChallengeFinalResult.WaveResults.Count; i++)
                {
                    DataGSB _item = new DataGSB();
                    _item.isFinal = false;
                    _item.isWin = false;
                    _item.stageName = stageName;
                    _item.wave = (i + 1).ToString();
                    _item.HeroChallengeWaveResult = HeroChallengeFinalResult.WaveResults[i];
                    _item.HeroChallengeFinalResult = HeroChallengeFinalResult;
                    listDatas.Add(_item);
                }
            }
			// Strictly greater only: with scoreOld 1200 and TotalScore 1500 the badges appear,
			// while an equal score or scoreOld -1 leaves them hidden.
			if(HeroChallengeFinalResult != null && scoreOld != -1 && scoreOld < HeroChallengeFinalResult.TotalScore)
			{
                UpdateHightScore1.SetActive(true);
                UpdateHightScore2.SetActive(true);
                UpdateHightScore3.SetActive(true);
            }

            LoopScrollGSB.Init(listDatas);
        }
        // Waits one frame after Init so the scroll list can lay out before the context reports
        // ready; readiness is set even when the result is null.
        yield return null;
        _isReadyShow = true;
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        // The block screen is activated here; nothing in this class deactivates it again.
        BlockScreen.SetActive(true);

        if (loadImageBG != null)
        {
            loadImageBG.bgType = ContextBackgroundType.IMG_GUILD;
            loadImageBG.LoadImage(false);
        }
        Alpha = 0;
    }

    public override void AfterShow()
    {
        base.AfterShow();
        // Both loops are started by name so that AfterHide can stop them by the same names.
        StartCoroutine("LocalXExpire");
        StartCoroutine("AlphaExpire");
        Alpha = 1;
    }

    public override void AfterHide()
    {
        base.AfterHide();
        // Stopping by name ends the currently running instance of each loop, which is the one that
        // would otherwise start the next cycle.
        StopCoroutine("LocalXExpire");
        StopCoroutine("AlphaExpire");

        if (loadImageBG != null)
        {
            loadImageBG.UpdateAlpha(0f);
            loadImageBG.DestroyCache();
        }
        // Textures are released only when the config exists; the four monster ids are skipped when
        // empty.
        HeroesChallengeConfig cfgHeroesChallenge = SF.Get<MasterAppSettingService>().GetConfig<HeroesChallengeConfig>();
        if (cfgHeroesChallenge != null)
        {
            TextureTipManager.Instance.ClearCacheById(cfgHeroesChallenge.ImageClearStageId);
            TextureTipManager.Instance.ClearCacheById(cfgHeroesChallenge.ImageGameOverId);
            if (!string.IsNullOrEmpty(ImageMonster1))
            {
                TextureTipManager.Instance.ClearCacheById(ImageMonster1);
            }
            if (!string.IsNullOrEmpty(ImageMonster2))
            {
                TextureTipManager.Instance.ClearCacheById(ImageMonster2);
            }
            if (!string.IsNullOrEmpty(ImageMonster3))
            {
                TextureTipManager.Instance.ClearCacheById(ImageMonster3);
            }
            if (!string.IsNullOrEmpty(ImageMonster4))
            {
                TextureTipManager.Instance.ClearCacheById(ImageMonster4);
            }
        }
    }

    /// <summary>
    /// Callback for the kick message dialog; it leaves for the non-guild scene and clears battle
    /// caches.
    /// </summary>
    public void OnClickOKKick(object[] args)
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
        SceneManager.Instance.ClearCacheAfterBattle(null);
    }
    /// <summary>
    /// Clears the resume state first, then routes by state: with no guild it shows the kick dialog,
    /// with no current season it goes to guild top, otherwise it returns to the score battle scene.
    /// </summary>
    public void OnClickGoToGuildScoreBattle()
    {
        SceneManager.Instance.HideBattleTip();
        AppData.MasterHeroesChallenge HeroesChallenge = SF.Get<HeroesChallengeService>().GetCurrentSeason();
        UserGuild myGuildInData = SF.Get<GuildService>().GetMyGuildInData();
        Battle.BattleService.RemoveResume();
        if (myGuildInData == null)
        {
            SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE_HEROES_CHALLENGE, DialogContext.CreateCallBacks(OnClickOKKick), " ", GameDefine.HEROES_CHALLENGE_KICK_GUILD);
        }
        else
        {
            if (HeroesChallenge == null)
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_TOP);
                SceneManager.Instance.ClearCacheAfterBattle(null);
            }
            else
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_SCORE_BATTLE);
                SceneManager.Instance.ClearCacheAfterBattle(null);
            }
        }
    }

    public void OnClickHelp()
    {
        // Builds the help page address from the server URL, the help page id and the shared web
        // parameters.
        string url = string.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, GameDefine.HELP_HEROES_CHALLENGE_SCORE_RESULT, SettingHelper.WebParam());
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpHeroesChallengeScoreResult, url);
    }
    
    #region
    private float _localXValue;
    public float LocalXValue
    {
        get
        {
            return _localXValue;
        }
        set
        {
            _localXValue = value;
            NotifyProperty("LocalXValue", value);
        }
    }

    /// <summary>
    /// Tweens LocalXValue from 0 to 20 and back, 0.5 s each way, then restarts itself, giving a 1 s
    /// oscillation until stopped.
    /// </summary>
    IEnumerator LocalXExpire()
    {
        LeanTween.value(gameObject, 0, 20, 0.5f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.5f);
        LeanTween.value(gameObject, 20, 0, 0.5f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("LocalXExpire");
    }

    void UpdateValue(float val)
    {
        LocalXValue = val;
    }
    #endregion

    #region
    private float _alPhaBadge;

    public float AlPhaBadge
    {
        get
        {
            return _alPhaBadge;
        }
        set
        {
            _alPhaBadge = value;
            NotifyProperty("AlPhaBadge", value);
        }
    }
    void UpdateAlPhaBadge(float val)
    {
        AlPhaBadge = val;
    }
    /// <summary>
    /// Fades AlPhaBadge in over 0.6 s, holds until 1.3 s have passed, fades out over 0.6 s, and
    /// restarts 0.5 s after the fade-out begins, so each cycle starts 1.8 s after the previous one.
    /// </summary>
    IEnumerator AlphaExpire()
    {
        LeanTween.value(gameObject, 0, 1, 0.6f).setOnUpdate(UpdateAlPhaBadge);
        yield return new WaitForSeconds(1.3f);
        LeanTween.value(gameObject, 1, 0, 0.6f).setOnUpdate(UpdateAlPhaBadge);
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("AlphaExpire");
    }
    #endregion

    /// <summary>
    /// Must be assigned before PlaySoundEffect or StopSoundEffect is called.
    /// </summary>
    public AttachSound se_AudioSource;
    public void PlaySoundEffect()
    {
        se_AudioSource.Play(true);
    }

    public void StopSoundEffect()
    {
        se_AudioSource.Stop();
    }
}
