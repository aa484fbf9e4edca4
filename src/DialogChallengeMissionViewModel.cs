/*
 * Shows challenge missions in groups and plays stamp animations for the missions and groups that
 * ChallengeMissionService still lists as pending. It can also point the player at a tutorial
 * mission with a red arrow and an arena-training tip popup. PassParams resets the state and reads
 * the optional tutorial mission and slide flag. It then fetches the pending id lists and the
 * groups, and starts UpdateData, which fills one group view model per frame. AfterShow and the
 * explain handlers start ShowAnimation, which stamps missions, then groups. After that it clears
 * isShowAnimation and starts the blink loops and the tip check. Child view models call back into
 * IsInShowAnimation, PlayAnimation and PlayAnimationGroup.
 */
using System.Linq;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class DialogChallengeMissionViewModel : DialogContext 
{
	public GameObject RedArrow;
    /// <summary>
    /// Tutorial target taken from args[0] in PassParams. When it is non-null, it enables the tips
    /// button, the red-arrow blink and CheckAndShowTips.
    /// </summary>
    private AppData.MasterChallengeMission TutorialThisMasterChallengeMission;
	/// <summary>
	/// Matched by index to listMasterGroupChallengeMission. View models past the data count are not
	/// updated.
	/// </summary>
	public List<GroupChallengeMissionViewModel> listGroupChallengeMissionViewModel;
	public AttachPrefab tips2;

    /// <summary>
    /// Mission ids still waiting for a stamp. PlayAnimation removes an id from the service, but not
    /// from this list, so the list stays as it was for the whole showing.
    /// </summary>
    public List<string> listAnimationChallengeMission;
    public List<string> listAnimationChallengeGroupMission;
    public List<AppData.MasterGroupChallengeMission> listMasterGroupChallengeMission;
    #region Transform value

    /// <summary>
    /// When true, the dialog slides down instead of using the base transition. Group progress shows
    /// zero, stamp sounds are muted and mission stamps are skipped.
    /// </summary>
    private bool _isShowTrasitionSlide;
    public bool IsShowTrasitionSlide
    {
        get
        {
            return _isShowTrasitionSlide;
        }
        set
        {
            _isShowTrasitionSlide = value;
            NotifyProperty("IsShowTrasitionSlide", _isShowTrasitionSlide);
        }

    }

    private string _currentAnimation;
    public string CurrentAnimation
    {
        get
        {
            return _currentAnimation;
        }
        set
        {
            _currentAnimation = value;
            NotifyProperty("CurrentAnimation", _currentAnimation);
        }

    }

    private string _currentGroupAnimation;
    public string CurrentGroupAnimation
    {
        get
        {
            return _currentGroupAnimation;
        }
        set
        {
            _currentGroupAnimation = value;
            NotifyProperty("CurrentGroupAnimation", _currentGroupAnimation);
        }

    }

    private bool _isShowMissionDetail;
    public bool IsShowMissionDetail
    {
        get
        {
            return _isShowMissionDetail;
        }
        set
        {
            _isShowMissionDetail = value;
            NotifyProperty("IsShowMissionDetail", _isShowMissionDetail);
        }

    }

    /// <summary>
    /// Records that CheckAndShowTips placed the arrow. Tip visibility is restored from it after a
    /// detail view closes, and it keeps CheckAndShowTips from placing the arrow twice.
    /// </summary>
    private bool isShowMissionTipsOld = false;
    private bool _isShowMissionTips;
    public bool IsShowMissionTips
    {
        get
        {
            return _isShowMissionTips;
        }
        set
        {
			_isShowMissionTips = value;
            NotifyProperty("IsShowMissionTips", _isShowMissionTips);
        }

    }

    private bool _isShowMissionTipsBtn;
    public bool IsShowMissionTipsBtn
    {
        get
        {
            return _isShowMissionTipsBtn;
        }
        set
        {
			_isShowMissionTipsBtn = value;
            NotifyProperty("IsShowMissionTipsBtn", value);
        }

    }

    private AppData.MasterChallengeMission _masterChallengeMission;
    public AppData.MasterChallengeMission MasterChallengeMission
    {
        get
        {
            return _masterChallengeMission;
        }
        set
        {
            _masterChallengeMission = value;
            NotifyProperty("MasterChallengeMission", _masterChallengeMission);
        }

    }

    private string _imageRewardAnimationGroupClear;
    public string ImageRewardAnimationGroupClear
    {
        get
        {
            return _imageRewardAnimationGroupClear;
        }
        set
        {
            _imageRewardAnimationGroupClear = value;
            NotifyProperty("ImageRewardAnimationGroupClear", _imageRewardAnimationGroupClear);
        }

    }


    /// <summary>
    /// True while stamps play. It blocks OnClickOK and OnHoldChallengeMission and forces the blink
    /// alphas to 0.
    /// </summary>
    private bool isShowAnimation;
    public TextMeshPro textAnimation;
    public GameObject GetReward;

    private bool _isShowAnimationGroupClear;
    public bool IsShowAnimationGroupClear
    {
        get
        {
            return _isShowAnimationGroupClear;
        }
        set
        {
            _isShowAnimationGroupClear = value;
            NotifyProperty("IsShowAnimationGroupClear", _isShowAnimationGroupClear);
        }

    }

    private string _titleGroup;
    public string TitleGroup
    {
        get
        {
            return _titleGroup;
        }
        set
        {
            _titleGroup = value;
            NotifyProperty("TitleGroup", _titleGroup);
        }

    }


    private bool _isShowTapChallengeMission;
    public bool IsShowTapChallengeMission
    {
        get
        {
            return _isShowTapChallengeMission;
        }
        set
        {
            _isShowTapChallengeMission = value;
            NotifyProperty("IsShowTapChallengeMission", _isShowTapChallengeMission);
        }

    }
    #endregion

    public AudioSource sfxStamp;
    public Transform Tap;
    public Vector3 posTap;


    /// <summary>
    /// args[0] may be a MasterChallengeMission and args[1] a bool. Any other type makes the cast
    /// throw. The flags are reset first so that a reused dialog does not keep the previous tutorial
    /// or slide state.
    /// </summary>
    public override void PassParams (params object[] args)
    {
        base.PassParams (args);
        IsShowMissionTips = false;
        isShowMissionTipsOld = false;
        IsShowMissionTipsBtn = false;
        TutorialThisMasterChallengeMission = null;
        IsShowTrasitionSlide = false;
        if(args != null && args.Length > 0)
        {
            if(args[0] != null)
            {
                TutorialThisMasterChallengeMission = (AppData.MasterChallengeMission)args[0];

                IsShowMissionTipsBtn =(TutorialThisMasterChallengeMission != null); 
            }
            if(args.Length > 1)
            {
                IsShowTrasitionSlide = (bool)args[1];
                if (IsShowTrasitionSlide)
                {
                    // The tip instance is placed at the local origin. When it carries a
                    // DialogArenaTraningPopupViewModel, it gets the arena monster image and a skip
                    // button.
                    tips2.Enabled();
                    var tipsObject = tips2.GetInstanceObject();
                    tipsObject.transform.localPosition = Vector3.zero;
                    var popup = tipsObject.GetComponent<DialogArenaTraningPopupViewModel>();

                    if (popup != null)
                    {
                        popup.MonsterImageId = GameDefine.ARENA_TRANING_MONSTER;
                        popup.ShowSkip = true;
                    }
                }
            }

        }

        // Set before any animation check, so OK and hold stay blocked until ShowAnimation
        // finishes, even when nothing is pending.
        isShowAnimation = true;
        IsShowTapChallengeMission = false;
        listAnimationChallengeMission = SF.Get<ChallengeMissionService>().GetPendingMissionsShowAni();
        listAnimationChallengeGroupMission = SF.Get<ChallengeMissionService>().GetPendingGroupMissionsShowAni();

        listMasterGroupChallengeMission = SF.Get<ChallengeMissionService>().GetGroupChallengeMissions();
        StartCoroutine("UpdateData");
    }

    /// <summary>
    /// Fills group i from master group i and yields one frame per group. The loop stops at the
    /// shorter list. In slide mode it passes IsShowEffect false, so progress shows 0.
    /// </summary>
    IEnumerator UpdateData()
    {
        if (listMasterGroupChallengeMission != null && listMasterGroupChallengeMission.Count > 0)
        {
            for(int i=0; i < listGroupChallengeMissionViewModel.Count; i ++)
            {
                if (listMasterGroupChallengeMission.Count > i)
                {
                    this.listGroupChallengeMissionViewModel[i].UpdateDate(this.listMasterGroupChallengeMission[i], !IsShowTrasitionSlide);

                    yield return null;

                }

            }
        }

    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        // Zeroed so that blinking elements start hidden until ShowAnimation starts the loops.
        AlphaBlink = 0;
        AlphaBlinkTitle = 0;
        AlphaBlinkRedArrow = 0;
    }

	public override void AfterShow()
	{
		base.AfterShow();

        // Writes true only when a preference row for the key already exists.
        AppData.UserPreference hasChallengeMissionShow = SF.Get<UserPreferenceService>().FindKey(GameDefine.IS_SHOW_CHALLENGE_MISSION); 
        if (hasChallengeMissionShow != null)
        {
            SF.Get<UserPreferenceService>().SetBool(GameDefine.IS_SHOW_CHALLENGE_MISSION, true);
        }
        // A one-shot flag: it is cleared once the dialog has shown.
        bool isChallengeMissionAfterArenaTraining = SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_SHOW_CHALLENGE_MISSION_AFTER_ARENA_TRAINING, false);
        if (isChallengeMissionAfterArenaTraining)
        {
            SF.Get<UserPreferenceService>().SetBool(GameDefine.IS_SHOW_CHALLENGE_MISSION_AFTER_ARENA_TRAINING, false);
        }

       

        CheckShowPopUp();
    }

    public void OnClickOKExplain1(params object[] args)
    {
        SF.Get<UserPreferenceService>().SetBool(GameDefine.IS_SHOW_EXPLAIN_CHALLENGE_MISSION_1, true);

        // Each call starts another ShowAnimation coroutine.
        CheckShowPopUp();

    }

    public void OnClickOKExplain2(params object[] args)
    {
        SF.Get<UserPreferenceService>().SetBool(GameDefine.IS_SHOW_EXPLAIN_CHALLENGE_MISSION_2, true);

        CheckShowPopUp();
    }

    public void CheckShowPopUp()
    {
        StartCoroutine("ShowAnimation");
    }

    /// <summary>
    /// Waits 1s. Then, in group order, it stamps each pending mission by setting CurrentAnimation
    /// and waits 0.35s per stamp. Next, for each pending group it shows the clear overlay and polls
    /// until HideAnhimationGroupClear is called. It then waits 0.25s, sets CurrentGroupAnimation,
    /// stamps and waits 1s. For example, with 2 pending missions and 1 pending group, the overlay
    /// appears after 1 + 2×0.35 = 1.7s, and the group stamp ends 1.25s after the overlay is
    /// dismissed.
    /// </summary>
    IEnumerator ShowAnimation()
    {
        if ((listAnimationChallengeMission != null && listAnimationChallengeMission.Count > 0) 
            || (listAnimationChallengeGroupMission != null && listAnimationChallengeGroupMission.Count > 0))
        {
            isShowAnimation = true;
            yield return new WaitForSeconds(1.0f);
            foreach(AppData.MasterGroupChallengeMission MGCMission in listMasterGroupChallengeMission)
            {
                
                foreach(AppData.MasterChallengeMission MCMission in MGCMission.ListMasterChallengeMissions)
                {
                    if (listAnimationChallengeMission != null && listAnimationChallengeMission.Count > 0 && listAnimationChallengeMission.Contains(MCMission.Id))
                    {
                        // Child ChallengeMissionViewModels compare their Id with this value in
                        // PlayAnimation.
                        CurrentAnimation = MCMission.Id;
                        this.PlaySFX(sfxStamp, false, 0.5f);
                        yield return new WaitForSeconds(0.35f);
                    }
                }
                yield return null;
            }

            foreach (AppData.MasterGroupChallengeMission MGCMission in listMasterGroupChallengeMission)
            {
                if (listAnimationChallengeGroupMission != null && listAnimationChallengeGroupMission.Count > 0 && listAnimationChallengeGroupMission.Contains(MGCMission.Id))
                {
                    this.ShowAimationGroupClear(MGCMission.RewardAnimationImageId, MGCMission.RewardDescription);
                    yield return null;
                    // Polled every 0.25s. Only HideAnhimationGroupClear ends the wait.
                    while (IsShowAnimationGroupClear)
                    {
                        yield return new WaitForSeconds(0.25f);
                    }

                    yield return new WaitForSeconds(0.25f);
                    CurrentGroupAnimation = MGCMission.Id;
                    this.PlaySFX(sfxStamp, false, 0.5f);
                    yield return new WaitForSeconds(1.0f);
                }
                yield return null;
            }
        }
        yield return null;
		// The blink loops run only after the stamps are done. The red arrow blinks only for a
		// tutorial mission.
		isShowAnimation = false;

        StartCoroutine("AlphaBlinkAction");
        if (TutorialThisMasterChallengeMission != null)
        {
            StartCoroutine("DelayAlphaBlinkActionRedArrow");

        }
        CheckAndShowTips();
    }

    /// <summary>
    /// The blink loops restart themselves by name, so stopping them by the same names ends the
    /// cycle.
    /// </summary>
    public override void BeforeHide()
    {
        base.BeforeHide();
        StopCoroutine("AlphaBlinkAction");
        StopCoroutine("AlphaBlinkActionRedArrow");
        StopCoroutine("DelayAlphaBlinkActionRedArrow");
        AlphaBlink = 0;
        AlphaBlinkTitle = 0;
        AlphaBlinkRedArrow = 0;
        tips2.DestroyIns();
    }

	/// <summary>
	/// Without a challenge gift, it turns on the detail preference and asks the page to show the
	/// mission detail. With a gift, it hides the detail and clears the preference when no
	/// incomplete mission is left. In both gift cases it shows the page's challenge arrow. Any
	/// detail popup opened by OnClickPlayMission is hidden.
	/// </summary>
	public override void AfterHide()
	{
		base.AfterHide();
        bool haveChallengeGift = SF.Get<GiftboxService>().IsHaveChallengeGift();

        if (!haveChallengeGift)
        {
            SF.Get<UserPreferenceService>().SetBool(GameDefine.IS_SHOW_CHALLENGE_MISSION_DETAIL, true);
            MypageViewModel mp = GameObject.FindObjectOfType<MypageViewModel>();
            if (mp != null)
            {
                mp.ShowChallengeMissionDetail();
            }

        }
        else
        {
            MypageViewModel mp = GameObject.FindObjectOfType<MypageViewModel>();
            if (mp != null)
            {
                var missionTutorial = SF.Get<ChallengeMissionService>().GetNextInCompleteMission();
                if (missionTutorial == null)
                {
                  
                    mp.DialogChallengeMissionDetailViewModel.HideChallengeMissionDetail();
                    SF.Get<UserPreferenceService>().SetBool(GameDefine.IS_SHOW_CHALLENGE_MISSION_DETAIL, false);
                }
                mp.IsShowArrowChallengeMission = true;

            }
        }

        if (tip != null)
        {
            tip.SetActive(false);
        }
        
    }

	/// <summary>
	/// Ignored while stamps play. Otherwise it answers with callback 0.
	/// </summary>
	public void OnClickOK()
	{
		if (isShowAnimation) {
			return;
		}
        DialogCallBack(0);
	}

    /// <summary>
    /// Returns false for a null or empty list.
    /// </summary>
    public bool IsInShowAnimation(string Id)
    {
        if (listAnimationChallengeMission == null || listAnimationChallengeMission.Count == 0)
        {
            return false;
        }
        return this.listAnimationChallengeMission.Contains(Id);
    }

    public bool IsInShowGroupAnimation(string Id)
    {
        if (listAnimationChallengeGroupMission == null || listAnimationChallengeGroupMission.Count == 0)
        {
            return false;
        }
        return this.listAnimationChallengeGroupMission.Contains(Id);
    }


    /// <summary>
    /// Only the group whose Id equals CurrentGroupAnimation plays. Its id is removed from the
    /// service's pending list so it is not stamped again on a later showing.
    /// </summary>
    public void PlayAnimationGroup(GroupChallengeMissionViewModel GroupChallengeMissionViewModel)
    {
        
        if (GroupChallengeMissionViewModel.Id == this.CurrentGroupAnimation)
        {
            GroupChallengeMissionViewModel.IsShowAnimation = true;
            SF.Get<ChallengeMissionService>().RemovePendingGroupMissionsShowAni(CurrentGroupAnimation);
        }
    }

    public void PlayAnimation(ChallengeMissionViewModel ChallengeMissionViewModel)
    {
        // Mission stamps are also skipped in slide mode.
        if (ChallengeMissionViewModel.Id == this.CurrentAnimation && !IsShowTrasitionSlide)
        {
            ChallengeMissionViewModel.IsShowAnimation = true;
            SF.Get<ChallengeMissionService>().RemovePendingMissionsShowAni(CurrentAnimation);
        }
    }

    /// <summary>
    /// A hold opens the detail for that mission and hides the tips. It is ignored during stamps or
    /// when the mission has no master data.
    /// </summary>
    public void OnHoldChallengeMission(ChallengeMissionViewModel ChallengeMissionViewModel)
    {
		if (isShowAnimation) {
			return;
		}
        if (ChallengeMissionViewModel.MasterChallengeMission != null)
        {
			MasterChallengeMission = ChallengeMissionViewModel.MasterChallengeMission;
            TitleGroup = MasterChallengeMission.MasterGroupChallengeMission.TitleGroupChallengeMission;
            IsShowMissionDetail = true;
            IsShowMissionTips = false;
        }
    }

    public void HideMissionDetail()
    {
        IsShowMissionDetail = false;
        // Restores whatever CheckAndShowTips last set.
        IsShowMissionTips = isShowMissionTipsOld;
    }

    /// <summary>
    /// Runs only once per showing and only for a tutorial mission. The target is the service's
    /// incomplete arena-training mission, or the tutorial mission when there is none. The master
    /// group/mission index pair (i, j) finds the matching view model, and RedArrow is reparented 80
    /// units above it. The break leaves only the inner loop.
    /// </summary>
    public void CheckAndShowTips()
    {

        if (TutorialThisMasterChallengeMission != null && !isShowMissionTipsOld && listMasterGroupChallengeMission != null && listMasterGroupChallengeMission.Count > 0)
        {
            var service = SF.Get<ChallengeMissionService>();

            var tipMission = service.GetInCompleteMissionTrainingArena();
            if (tipMission == null)
            {
                tipMission = TutorialThisMasterChallengeMission;
            }


            for (int i=0; i < listGroupChallengeMissionViewModel.Count; i++)
            {
                if (listMasterGroupChallengeMission.Count > i)
                {
                  
                    for (int j = 0; j < listMasterGroupChallengeMission[i].ListMasterChallengeMissions.Count; j++)
                    {
                        var MCMission = listMasterGroupChallengeMission[i].ListMasterChallengeMissions[j];
                       
                        if (MCMission.Id == tipMission.Id && listGroupChallengeMissionViewModel[i].listChallengeMissionViewModel.Count > j)
                        {
                            var mission = listGroupChallengeMissionViewModel[i].listChallengeMissionViewModel[j];
                           
                            RedArrow.transform.SetParent(mission.gameObject.transform);
                            RedArrow.transform.localPosition = new Vector3(0, 80, 0);

                            IsShowMissionTips = true;
                            isShowMissionTipsOld = true;
                         
                            break;
                        }
                    
                    }

                }
            }
        }
    }
    /// <summary>
    /// Detail popup loaded from Resources on the first OnClickPlayMission and reused after that.
    /// AfterHide deactivates it.
    /// </summary>
    GameObject tip;
    /// <summary>
    /// Acts only once the arrow is showing. It hides the tips while the detail is open. The close
    /// callback restores them from isShowMissionTipsOld.
    /// </summary>
    public void OnClickPlayMission()
    {
        if (TutorialThisMasterChallengeMission != null && isShowMissionTipsOld)
        {
            IsShowMissionTips = false;
            if(tip == null)
            {
                tip = Instantiate(Resources.Load("Prefabs/DialogChallengeMissionDetail", typeof(GameObject))) as GameObject;
                tip.transform.SetParent(gameObject.transform);
                tip.transform.localScale = new Vector3(1, 1, 1);
                DialogChallengeMissionDetailViewModel DialogChallengeMissionDetailViewModel = tip.GetComponent<DialogChallengeMissionDetailViewModel>();
                DialogChallengeMissionDetailViewModel.ShowChallengMissionDetail(TutorialThisMasterChallengeMission, true, delegate ()
                {
                    IsShowMissionTips = isShowMissionTipsOld;
                });
            }
            else
            {
                tip.SetActive(true);
                tip.transform.SetParent(gameObject.transform);
                tip.transform.localScale = new Vector3(1, 1, 1);
                DialogChallengeMissionDetailViewModel DialogChallengeMissionDetailViewModel = tip.GetComponent<DialogChallengeMissionDetailViewModel>();
                DialogChallengeMissionDetailViewModel.ShowChallengMissionDetail(TutorialThisMasterChallengeMission, true, delegate ()
                {

                    IsShowMissionTips = isShowMissionTipsOld;

                });
            }
        }

    }

    #region Alpha Blinh
    private float _alphaBlink;
    public float AlphaBlink
    {
        get
        {
            return _alphaBlink;
        }
        set
        {
            _alphaBlink = value;
            NotifyProperty("AlphaBlink", _alphaBlink);
        }
    }


    private float _alphaBlinkRedArrow;
    public float AlphaBlinkRedArrow
    {
        get
        {
            return _alphaBlinkRedArrow;
        }
        set
        {
            _alphaBlinkRedArrow = value;
            NotifyProperty("AlphaBlinkRedArrow", _alphaBlinkRedArrow);
        }
    }

    private float _alphaBlinkTitle;
    public float AlphaBlinkTitle
    {
        get
        {
            return _alphaBlinkTitle;
        }
        set
        {
            // UpdateAlphaBlink writes 1 on every tween frame, so this change check keeps the
            // preference write to the moment the title turns visible. At that moment the next
            // incomplete mission id is stored when it differs from the saved one.
            if (_alphaBlinkTitle != value)
            {
                if (value == 1)
                {
                    var mission = SF.Get<ChallengeMissionService>().GetNextInCompleteMission();

                    if (mission != null)
                    {
                        var nextMissionId = SF.Get<UserPreferenceService>().GetString(GameDefine.SHOW_NEXT_CHALLENGE_MISSION, string.Empty);
                        if (nextMissionId != mission.Id)
                        {
                            SF.Get<UserPreferenceService>().SetString(GameDefine.SHOW_NEXT_CHALLENGE_MISSION, mission.Id);
                        }
                    }
                    
                }
                _alphaBlinkTitle = value;
                NotifyProperty("AlphaBlinkTitle", _alphaBlinkTitle);
            }
            
        }
    }

    /// <summary>
    /// One cycle fades 1→0 in 0.25s, waits until 0.5s, fades 0→1 in 0.25s, then waits 1.25s, so
    /// each cycle lasts 1.75s. Each cycle starts a fresh coroutine by name, and BeforeHide stops it
    /// by that name.
    /// </summary>
    IEnumerator AlphaBlinkAction()
    {
        LeanTween.value(gameObject, 1f, 0f, 0.25f).setOnUpdate(UpdateAlphaBlink);

        yield return new WaitForSeconds(0.5f);

        LeanTween.value(gameObject, 0f, 1f, 0.25f).setOnUpdate(UpdateAlphaBlink);

        yield return new WaitForSeconds(1.25f);

        StartCoroutine("AlphaBlinkAction");

    }
    void UpdateAlphaBlink(float val)
    {

        // While stamps play, both values are held at 0 whatever the tween gives.
        AlphaBlink = (isShowAnimation == true)  ? 0 : val;
        AlphaBlinkTitle = (isShowAnimation == true) ? 0 : 1;

    }

    IEnumerator DelayAlphaBlinkActionRedArrow()
    {
        // Delays the arrow's first fade-in by 0.8s after the stamps end.
        yield return new WaitForSeconds(0.8f);
        StartCoroutine("AlphaBlinkActionRedArrow");
    }

    /// <summary>
    /// Fades in over 0.25s and stays until 3s. It then fades out over 0.25s and waits 0.5s, for a
    /// 3.5s cycle.
    /// </summary>
    IEnumerator AlphaBlinkActionRedArrow()
    {
        LeanTween.value(gameObject, 0f, 1f, 0.25f).setOnUpdate(UpdateAlphaBlinkRedArrow);

        yield return new WaitForSeconds(3f);

        LeanTween.value(gameObject, 1f, 0f, 0.25f).setOnUpdate(UpdateAlphaBlinkRedArrow);

        yield return new WaitForSeconds(0.5f);

        StartCoroutine("AlphaBlinkActionRedArrow");
    }

    void UpdateAlphaBlinkRedArrow(float val)
    {

        AlphaBlinkRedArrow = (isShowAnimation == true) ? 0 : val;
    }
    #endregion

    /// <summary>
    /// ShowAnimation waits while IsShowAnimationGroupClear stays true.
    /// </summary>
    public void ShowAimationGroupClear(string imageId, string text)
    {
        ImageRewardAnimationGroupClear = imageId;
        textAnimation.text = text;
        IsShowAnimationGroupClear = true;
    }

    public void HideAnhimationGroupClear()
    {
        IsShowAnimationGroupClear = false;
        ImageRewardAnimationGroupClear = string.Empty;
        textAnimation.text = string.Empty;
        GetReward.SetActive(false);
        // Child 0 is collapsed to zero X/Y scale, so the reward object starts from nothing when it
        // is shown next.
        GetReward.transform.GetChild(0).localScale = new Vector3(0, 0, 1);
    }

    private void PlaySFX(AudioSource audioSource, bool isDucking = false, float value = 0.5f)
    {
        // A null source is skipped, and sounds stay silent in slide mode.
        if (audioSource != null && !IsShowTrasitionSlide)
        {
            SoundManager._Instance.PlayWithDucking(audioSource, isDucking, value);
        }
    }


    public void SetTapChallengeMission(Transform mission)
    {
        IsShowTapChallengeMission = true;
        // False for worldPositionStays, so posTap is applied in the mission's local space.
        Tap.SetParent(mission, false);
        Tap.localPosition = posTap;
    }


    protected override System.Collections.IEnumerator ShowTransition()
    {
        if (!IsShowTrasitionSlide)
        {
            yield return base.ShowTransition();
        }else
        yield return SlideDown();
    }
    /// <summary>
    /// After 0.25s it clears the slide flag, which turns stamp sounds and mission stamps back on.
    /// </summary>
    public void closePopup3(params object[] args)
    {
        StartCoroutine("delayShowClose");

    }

    IEnumerator delayShowClose()
    {
        yield return new WaitForSeconds(0.25f);
        IsShowTrasitionSlide = false;
    }

    public void closePopup4(params object[] args)
    {
        // With more than one custom callback it answers with callback 1. Otherwise it acts as
        // closePopup3.
        if (CustomCallbacks != null && CustomCallbacks.Count > 1)
        {
            
            DialogCallBack(1);
        }
        else
        {
            closePopup3(args);
        }

    }

    
    /// <summary>
    /// Waits one frame, then puts the dialog at y 1200 and makes sure a CanvasGroup exists with
    /// alpha 1. It tweens y from 1200 to 0 over 1s and waits 1.5s, so the slide has ended before
    /// the tip popup opens. The popup gets three texts, with closePopup3 and closePopup4 as its
    /// callbacks.
    /// </summary>
    IEnumerator SlideDown()
    {
        yield return null;
        var rectTransform = RectTransform;

        rectTransform.anchoredPosition = new Vector2(0, 1200);
        CanvasGroup canvas = this.GetComponent<CanvasGroup>();
        if (canvas != null)
        {
            canvas.alpha = 1;
        }
        else
        {
            canvas = this.gameObject.AddComponent<CanvasGroup>();
            canvas.alpha = 1;
        }
        SoundManager._Instance.PlaySFX(SoundTypeEnum.ARENA_TRAINING_FIRST_APPEAR_CHALLENGE_MISSION); 
         LeanTween.value(
            this.gameObject, 1200, 0, 1).setOnUpdate(delegate (float vl)
        {
            rectTransform.anchoredPosition = new Vector2(0, vl);
        }).setOnComplete(delegate ()
        {
        });
        yield return new WaitForSeconds(1.5f);
        var tipsObject = tips2.GetInstanceObject();
        var DialogArenaTraningPopupViewModel = tipsObject.GetComponent<DialogArenaTraningPopupViewModel>();
        tipsObject.transform.localPosition = Vector3.zero;
        DialogArenaTraningPopupViewModel.ShowSkip = true;

		var Tips = new List<TipData>();
		{
			var TipData = new TipData();
			TipData.MonsterType = MONSTER_TYPE.MONSTER_TYPE_SMALL;
			TipData.ListText = new List<string> (new string[] {GameDefine.ARENA_TRANING_M6_1, GameDefine.ARENA_TRANING_M6_2, GameDefine.ARENA_TRANING_M6_3});
			Tips.Add (TipData);
		}
       
        DialogArenaTraningPopupViewModel.CustomCallbacks = CreateCallBacks(closePopup3, closePopup4);
        DialogArenaTraningPopupViewModel.isFirstSetupPos = false;
		DialogArenaTraningPopupViewModel.PassParams (Tips, 0);
        DialogArenaTraningPopupViewModel.BeforeShow ();
		DialogArenaTraningPopupViewModel.AfterShow2 ();
    }
}
