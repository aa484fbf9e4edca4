/*
 * Plays a scripted intro for the arena training tutorial. PassParams picks the team, resets the
 * skip state and puts the tips panel back in place. AfterShow waits three seconds, slides the
 * panel away and calls loadAnim, which loads a versus prefab. The top side of the prefab is filled
 * with fixed opponent values and the bottom side with the player's title, nickname, guild and
 * first team monster. The sprite, skeleton and timer callbacks check isSkip first, so after a skip
 * they leave the view and sound alone. Skipping, or closing the final dialog, both go to
 * closePopup.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using BriteLix;

using Foundation.Databinding.Model;

using Spine.Unity;
using Spine;
using AppData;
using UnityEngine;

public class SceneBattleArenaTraningTutorialAViewModel : SceneContext {

    #region Member Variables
    /// <summary>
    /// Set in PassParams from args[0], or from the current team when no args are given; its first
    /// monster's skeleton goes on the bottom side.
    /// </summary>
    private UserTeam userTeam;
    public GameObject ArenaTips;
    private string _imageArenaStart;
    /// <summary>
    /// Set by onClickSkip and reset in PassParams; loads that finish or timers that fire after a
    /// skip read it and do nothing.
    /// </summary>
    bool isSkip = false;
    /// <summary>
    /// Stays false until the player skeleton load returns, so the skip button stays hidden until
    /// then.
    /// </summary>
    private bool _showSkip;
    TrainingArenaService trainingArenaService = SF.Get<TrainingArenaService>();
    #endregion

    #region Properties
	/// <summary>
	/// Writing it notifies the "ImageArenaStart" binding with the new value; InitArenaTip sets it
	/// from the CommonResource config.
	/// </summary>
	public string ImageArenaStart {
		get { return this._imageArenaStart; }
		set {
			this._imageArenaStart = value;
			this.NotifyProperty("ImageArenaStart", this._imageArenaStart);
		}
	}
    public bool ShowSkip
    {
        get { return this._showSkip; }
        set
        {
            _showSkip = value;
            NotifyProperty("ShowSkip", value);
        }
    }
    #endregion

    public SceneBattleArenaTraningTutorialAViewModel() {
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }

    /// <summary>
    /// The header and footer modules are both hidden while this scene is shown.
    /// </summary>
    public override List<ContextEnum> HideModules()
    {
        List<ContextEnum> list = new List<ContextEnum>();
        list.Add(ContextEnum.MODULE_HEADER);
        list.Add(ContextEnum.MODULE_FOOTER);
        return list;
    }

    protected override IEnumerator HideTransition() {
        // Reset before the tween starts so that a true value left over from an earlier transition
        // cannot end the wait loop at once.
        isTransitionCompleted = false;
        // Fades alpha from 1 to 0 through UpdateAlpha; the coroutine yields every frame until the
        // flag turns true.
        LeanTween.value(gameObject, 1, 0, GameDefine.TRANSITION_TIME).setOnUpdate(UpdateAlpha).setOnComplete(this.ShowTransitionCallBack);
        while (!isTransitionCompleted)
            yield return null;
    }

    /// <summary>
    /// Instance of the loaded versus prefab; AfterHide destroys it and clears the field.
    /// </summary>
    private GameObject objAnim;


    /// <summary>
    /// ユニットスケルトンから影表示用のslotを削除する処理
    /// </summary>
    /// <param name="skeleton"></param>
    private void HideShadow(SkeletonAnimation skeleton) {
        //引数チェック
        if (skeleton == null) {
            return;
        }
        // Clearing the attachment keeps the slot but stops its image from being drawn; a skeleton
        // that has no such slot is left unchanged.
        var shadow = skeleton.GetComponent<SkeletonAnimation>().Skeleton.FindSlot("customshadow");
        if (shadow != null) {
            shadow.Attachment = null;
        }
    }

    private float timeout = 13f;
    //Pass Params
    public override void PassParams(params object[] args) {
        base.PassParams(args);
        // Only args[0] is read; any further args are ignored.
        if (args != null && args.Length > 0) {
            userTeam = args[0] as UserTeam;
        }
        else{
            userTeam = SF.Get<TeamService>().GetCurrentTeam();
        }
        // Clears the skip state on every entry so that an earlier skip cannot block the callbacks
        // of the new run.
        isSkip = false;
        ShowSkip = false;
        InitArenaTip();
    }
    public override void AfterHide()
    {
        base.AfterHide();
        if (objAnim != null)
        {
            UnityEngine.Object.Destroy(objAnim);
            objAnim = null;
        }
    }
    public void closePopup(params object[] args)
    {
        // Serves both as the dialog close callback and as the end of a skip; it always sets the
        // tutorial to STEP_3 and ignores args.
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHI_TRAINING_MODE);
        trainingArenaService.CurrentStep = TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_3;
    }
    public void onClickSkip()
    {
        // Set before anything else so that every pending callback bails out.
        isSkip = true;
        // Stops the tutorial effect and unmutes, because the 5.14 s timer may already have muted
        // and the 12.73 s unmute timer will now be skipped.
        SoundManager._Instance.StopSFX(SoundTypeEnum.ARENA_TRAINING_ANIM_TUTORIAL_A_SOUND_EFFECT);
        SoundManager._Instance.UnMute();
        closePopup();
    }
    public void loadAnim() {
        SoundManager._Instance.PlayBgmGachiBattle();
        ObjectLoader.CreateAsync(this, "Battle/Prefabs/AniStartArenaTrainingBattle", transform, (obj) => {
            objAnim = obj;
            timeout = 13000;
            var anim = obj.GetComponent<AniStartArenaBattle>();
            // The top side uses fixed values in the same rich-text layout as the bottom side.
            anim.topText.text = string.Format("<size=22>{0}</size>\n\n<size=45>{1}</size><size=31>位\n</size><size=21>{2}勝{3}敗{4}分{5}棄権</size>\n<line-height=180%> \n<line-height=100%><size=28>{6}</size>", "伝説の覇者", "1", "63", "0", "0", "0", string.Empty);

            anim.topNickname.text = "モンドラウマーマン";
            var CommonInfo = SF.Get<UserInfoCommonService>().GetCurentUserInfoConmmon();
            var shougouService = SF.Get<UserShougouService>();
            // Head and tail titles are joined with a space; the rank is NONE_FIELD and every count
            // is "0".
            anim.bottomText.text = string.Format("<size=22>{0}</size>\n\n<size=45>{1}</size><size=31>位\n</size><size=21>{2}勝{3}敗{4}分{5}棄権</size>\n<line-height=180%> \n<line-height=100%><size=28>{6}</size>", shougouService.GetHeadTitle() + " " + shougouService.GetTailTitle(), GameDefine.NONE_FIELD, "0", "0", "0", "0", string.Empty);
            anim.bottomNickname.text = CommonInfo.Nickname;

            // Only the top streak badge is shown, so only topWinText gets text and botWinText
            // stays empty.
            bool isShowTopWin = true;
            bool isShowBottomWin = false;

            anim.topWinText.text = isShowTopWin ? string.Format("{0}<size=25>連勝中!", "63") : string.Empty;
            anim.botWinText.text = isShowBottomWin ? string.Format("{0}<size=25>連勝中!", "0") : string.Empty;
            anim.topWin.SetActive(isShowTopWin);
            anim.botWin.SetActive(isShowBottomWin);

            anim.topGuildName.text = "ウマーマンの馬部屋";
            var guildService = SF.Get<GuildService>();
            var guildInfo = guildService.GetMyGuildInData();
            // The guild name is empty when the player has no guild. The mark load below then gets
            // an empty id, and the sprite is set only if a non-null sprite comes back.
            anim.botGuildName.text = guildInfo != null ? guildInfo.Name : string.Empty;

            // The opponent mark is looked up in the guild mark list by a fixed id.
            var topMarkData = guildService.GetListGuildMark().Find((s) => s.Id == "7");
            TextureManager.Instance.LoadResourceToSprite(topMarkData.MarkId, (s) => {
                if (!isSkip && s != null)
                    anim.topGuildMark.sprite = s;
            });
            TextureManager.Instance.LoadResourceToSprite(guildInfo != null ? guildInfo.MarkIconId : string.Empty, (s) => {
                if (!isSkip && s != null)
                    anim.botGuildMark.sprite = s;
            });

            CRUD<MasterMonster> masterMonster = CRUDFactory.GetCRUDByModel<MasterMonster>();
            // The opponent skeleton comes from a fixed master monster record.
            MasterMonster master = masterMonster.FindById("1167");

            AssetBundleManager.Instance.LoadSkeleton(master.AnimationId, (dataAsset) => {
                if (!isSkip) {
                    anim.topSkeleton.skeletonDataAsset = dataAsset;
                    anim.topSkeleton.Reset();
                    anim.topSkeleton.customShaderName = "Spine/Skeleton";
                    HideShadow(anim.topSkeleton);
                }
            });
            TeamService teamService = SF.Get<TeamService>();
            // Only this callback activates the prefab and starts the timers. The sequence is: mute
            // and the tutorial effect at 5.14 s, the tips dialog at 12.43 s, then unmute at 12.73
            // s, after the dialog has opened.
            AssetBundleManager.Instance.LoadSkeleton(userTeam.UserMonsterList[0].MasterMonster.AnimationId, (dataAsset) => {
                if (!isSkip) {
                    anim.bottomSkeleton.skeletonDataAsset = dataAsset;
                    anim.bottomSkeleton.Reset();
                    anim.bottomSkeleton.customShaderName = "Spine/Skeleton";
                    HideShadow(anim.bottomSkeleton);
                    obj.SetActive(true);

                    RunUtil.RunAfter(this, 5.14f, () => {
                            if(!isSkip)
                            {
                                SoundManager._Instance.Mute(true,false);
                                SoundManager._Instance.PlaySFX(SoundTypeEnum.ARENA_TRAINING_ANIM_TUTORIAL_A_SOUND_EFFECT);
                            }
                        });
                    RunUtil.RunAfter(this, 12.73f, () => {
                            if(!isSkip)
                            {
                                SoundManager._Instance.UnMute();
                            }
                        });

                    RunUtil.RunAfter(this, 12.43f, () => {
                        if(!isSkip)
                        {
                            var tipDatas = new List<TipData>();
                            var tipData_1 = new TipData();
                            tipData_1.MonsterType = MONSTER_TYPE.MONSTER_TYPE_CENTER;
                            tipData_1.ListText = new List<string>(){
                                GameDefine.ARENA_TRANING_M1
                            };
                            tipDatas.Add(tipData_1);
                
                            var tipData_2 = new TipData();
                            tipData_2.MonsterType = MONSTER_TYPE.MONSTER_TYPE_SMALL;
                            tipData_2.ListText = new List<string>(){
                                GameDefine.ARENA_TRANING_M2_1,
                                GameDefine.ARENA_TRANING_M2_2,
                                GameDefine.ARENA_TRANING_M2_3
                            };
                            tipDatas.Add(tipData_2);
                
                            // closePopup is passed as the dialog callback, so closing the dialog
                            // leaves for training mode. The two tip pages hold one line and three
                            // lines of text.
                            SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_ARENA_TRAINING_CHARLES, DialogContext.CreateCallBacks(closePopup), tipDatas, 1);
                        }
                    });
                }
                // Outside the isSkip check, so the skip flag is raised whenever the player
                // skeleton load returns.
                ShowSkip = true;
            });

            // Plays as soon as the prefab loads, without waiting for the skeletons.
            SoundManager._Instance.PlaySFX(SoundTypeEnum.ARENA_BATTLE_START_ANIM);

        });

    }

    public override void BeforeShow()
    {
        base.BeforeShow();
    }
    public override void AfterShow()
    {
        base.AfterShow();

        // The tips panel shows for three seconds, then slides to x = -1000 over 0.3 s while
        // loading starts.
        Run.After(3f, () => {
            LeanTween.moveLocal(ArenaTips, new Vector3(-1000, 0f, 0), 0.3f);
            loadAnim();
        });
    }

    public void InitArenaTip() {
        // Resets the slide done in AfterShow, so the panel is in view again on every entry.
        ArenaTips.transform.localPosition = Vector3.zero;
        ImageArenaStart = SF.Get<MasterAppSettingService>().GetConfig<CommonResource>().ImageIconCharacter;

        SoundManager._Instance.PlaySFX(SoundTypeEnum.ARENA_BATTLE_LOADING_VS);
    }
}
