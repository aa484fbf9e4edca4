/*
 * Drives the special-reward treasure dialog, from loading the pending reward through the claim to
 * revealing each item won. PassParams reads the current reward from SpecialRewardService and
 * resets all bound state only when the reward Id changes. AfterShow plays the opening animation
 * and, three seconds later, ShowFinishAnimation unlocks the Ok and Close buttons. OnClickOk claims
 * the reward in a coroutine, and on success PlayAnimation stores the won monsters, materials and
 * skills. The chest animation's callback then schedules LoadIcon and ShowResult, which reveals the
 * icons one at a time. The reveal pauses on the isShowMonsterNew and isShowSkillDetail flags while
 * another scene or dialog is showing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Foundation.Databinding.Model;
using AppData;
using System;
using UnityEngine.UI;
using GarveTec;

public class DialogSpecialRewardViewModel : DialogContext
{
    /// <summary>
    /// Played once for each icon revealed in ShowResult. PassParams routes all three audio sources
    /// to the SoundManager's sfxNormal mixer group when a SoundManager exists.
    /// </summary>
    public AudioSource sfx_59;
    public AudioSource Opening;
    public AudioSource Ending;
    public Sprite monster1;
    public Sprite monster2;
    public Sprite monster3;
    public Sprite skill1;
    public Sprite skill2;
    public Sprite skill3;
    public Sprite materialIcon;

    public GameObject IconPrefab;
    public Transform rootIconresult;
    public PlayAnimationIdleSpecialReward playAnimationIdleSpecialReward;
    public GridLayoutGroup gridLayoutGroup;
    public AnimationClip animationShowReward;
    /// <summary>
    /// Set true by ShowResult while the new-monster scene is showing, and ShowResult polls it every
    /// 0.5 s. PassParams or AfterShow clear it when this dialog comes back, which resumes the
    /// reveal. While it is set, PassParams also skips the reset that runs when no reward is found.
    /// </summary>
    public bool isShowMonsterNew = false;
    /// <summary>
    /// Blocks a second OnClickOk while a claim is running. It is cleared when a different reward is
    /// loaded or when the claim fails for lack of diamonds.
    /// </summary>
    public bool isOpen = false;
    #region Binding Properties

    /// <summary>
    /// Monsters that already got the new-monster scene during this reveal; isViewAnimation checks
    /// it so each master monster gets the scene at most once.
    /// </summary>
    private List<UserMonsterNew> listTempMonster = new List<UserMonsterNew>();
    /// <summary>
    /// Parallel to listIconResult: the Image and Animator at index i belong to the icon at index i.
    /// </summary>
    private List<Image> listImageResult = new List<Image>();
    private List<Animator> listAnimatorResult = new List<Animator>();
    /// <summary>
    /// Icons are ordered monsters, then materials, then skills. For example, 2 monsters, 1 material
    /// and 1 skill give indices 0–1 for monsters, 2 for the material and 3 for the skill.
    /// </summary>
    public List<GameObject> listIconResult = new List<GameObject>();
    // Path: Prototype/SpecialReward/DescripText
    private string _descripton;
    public string Descripton
    {
        get
        {
            return _descripton;
        }
        set
        {
            _descripton = value;
            NotifyProperty("Descripton", value);
        }
    }

    // Path: Prototype/SpecialReward/ImageTreasure
    private string _imageTreasure;
    public string ImageTreasure
    {
        get
        {
            return _imageTreasure;
        }
        set
        {
            _imageTreasure = value;
            NotifyProperty("ImageTreasure", value);
        }
    }

    /// <summary>
    /// These bound collections fill one item at a time as ShowResult reveals each icon, not when
    /// the claim returns.
    /// </summary>
    public ObservableCollection<UserMonsterNew> listMonster = new ObservableCollection<UserMonsterNew>();
    public ObservableCollection<UserMaterial> listMaterials = new ObservableCollection<UserMaterial>();
    public ObservableCollection<UserSkillJewelNew> listSkills = new ObservableCollection<UserSkillJewelNew>();

    /// <summary>
    /// Results of the last successful claim, set in PlayAnimation; LoadIcon and ShowResult index
    /// into them in the order monsters, materials, skills.
    /// </summary>
    private List<UserMonsterNew> monsters = new List<UserMonsterNew>();
    private List<UserMaterial> materials = new List<UserMaterial>();
    private List<UserSkillJewelNew> skills = new List<UserSkillJewelNew>();
    private bool _isDone;
    /// <summary>
    /// Becomes true only after ShowResult has revealed every item; OnClickClose checks it while a
    /// claim is open.
    /// </summary>
    public bool IsDone
    {
        get
        {
            return _isDone;
        }
        set
        {
            _isDone = value;
            NotifyProperty("IsDone", value);
        }
    }

    private bool _isShowFinishAnimation;
    /// <summary>
    /// Set by FinishAnimation. Until it is true, OnClickOk and OnClickClose do nothing, and once it
    /// is true the Opening sound is skipped on later opens.
    /// </summary>
    public bool IsShowFinishAnimation
    {
        get
        {
            return _isShowFinishAnimation;
        }
        set
        {
            _isShowFinishAnimation = value;
            NotifyProperty("IsShowFinishAnimation", value);
        }
    }

    /// <summary>
    /// The reward currently shown, or null when there is none, in which case AfterShow closes at
    /// once. PassParams compares its Id with the service's reward to detect a new one.
    /// </summary>
    private MasterSpecialReward MasterSpecialReward;
    #endregion

    #region Method Binding

    /// <summary>
    /// Called each time the dialog is shown, including when it comes back from the new-monster
    /// scene, so state is reset only for a reward Id it has not seen before.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        if(SoundManager._Instance != null)
        {
            this.sfx_59.outputAudioMixerGroup = SoundManager._Instance.sfxNormal;
            this.Opening.outputAudioMixerGroup = SoundManager._Instance.sfxNormal;
            this.Ending.outputAudioMixerGroup = SoundManager._Instance.sfxNormal;
        }
        // The header diamond count is refreshed from stored user info before anything else.
        UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
        SceneManager.Instance.HeaderViewModel.Diamond = userInfo.Diamond;
        MasterSpecialReward masterSpecialReward = SF.Get<SpecialRewardService>().GetSpecialRewardInfo();
        // A null reward or one with an empty Id counts as no reward. The reset is skipped while
        // isShowMonsterNew is set, so a reveal in progress keeps its lists.
        if (masterSpecialReward == null || string.IsNullOrEmpty(masterSpecialReward.Id))
        {
            MasterSpecialReward = null;
            if(!isShowMonsterNew)
            {
                ActiveShowAnimation(false);
                listMonster.Clear();
                listMaterials.Clear();
                listSkills.Clear();
                listTempMonster.Clear();
                listAnimatorResult.Clear();
                listImageResult.Clear();
            }
        }
        else
        {
            LANBETOLog.LogScreen("DIALOG_SPECIAL_REWARD", null);
            // A different Id resets everything for the new reward. The same Id means the dialog is
            // being re-shown, for example after the new-monster scene, so only the flag is cleared
            // and that releases ShowResult's wait loop.
            if ((MasterSpecialReward == null) ||
                (MasterSpecialReward.Id != masterSpecialReward.Id))
            {
                isOpen = false;
                MasterSpecialReward = masterSpecialReward;
                Descripton = MasterSpecialReward.Description;
                // The treasure image comes from the CommonResource config by reward type; any
                // other type leaves the previous image in place.
                switch (MasterSpecialReward.SpecialRewardType)
                {
                    case SpecialRewardType.RAINBOW:
                        ImageTreasure = SF.Get<MasterAppSettingService>().GetConfig<CommonResource>().ImageTreasureRainbow;
                        break;
                    case SpecialRewardType.GOLD:
                        ImageTreasure = SF.Get<MasterAppSettingService>().GetConfig<CommonResource>().ImageTreasureGold;
                        break;
                    case SpecialRewardType.SILVER:
                        ImageTreasure = SF.Get<MasterAppSettingService>().GetConfig<CommonResource>().ImageTreasureSilver;
                        break;
                    case SpecialRewardType.BRONZE:
                        ImageTreasure = SF.Get<MasterAppSettingService>().GetConfig<CommonResource>().ImageTreasureBronze;
                        break;
                }
                listMonster.Clear();
                listMaterials.Clear();
                listSkills.Clear();
                listTempMonster.Clear();
                listAnimatorResult.Clear();
                listImageResult.Clear();
                ActiveShowAnimation(false);
                IsDone = false;
                IsShowFinishAnimation = false;
            }
            else
            {
                isShowMonsterNew = false;
            }
        }
    }
    #endregion Method Binding

    #region variable Custom
    public List<GameObject> ShowAnimationOpen = new List<GameObject>();
    #endregion variable Custom

    #region method Custom
    
    /// <summary>
    /// Shows or hides every object in ShowAnimationOpen and sets the idle animation's alpha to 1 or
    /// 0 to match.
    /// </summary>
    private void ActiveShowAnimation(bool isAcitve)
    {
        for(int i = 0; i < ShowAnimationOpen.Count; i ++)
        {
            GameUtil.ActiveObject(ShowAnimationOpen[i], isAcitve);
         }
        if (isAcitve)
        {
            playAnimationIdleSpecialReward.UpdateValueAlpha(1);
        }
        else
        {
            playAnimationIdleSpecialReward.UpdateValueAlpha(0);
        }

    }

    /// <summary>
    /// Seconds to wait after the Opening sound starts before the open-state objects appear.
    /// </summary>
    public float timeWaite = 0.25f;

    /// <summary>
    /// Returning from the new-monster scene only clears the flag. With no reward the dialog closes
    /// with Ok and returns before ShowFinishAnimation is scheduled. Otherwise the opening plays,
    /// and ShowFinishAnimation is scheduled for 3 s later.
    /// </summary>
    public override void AfterShow()
    {
        base.AfterShow();
        if(isShowMonsterNew)
        {
            isShowMonsterNew = false;
        }
        else
        {
            if (MasterSpecialReward == null)
            {
                DialogCallBack((int)(GameDefine.ButtonCallback.Ok));
                ActiveShowAnimation(false);
                return;
            }
            StartCoroutine(PlayAnimationOpen());
        }
        Invoke("ShowFinishAnimation", 3);
    }

    /// <summary>
    /// The Opening sound plays only until the finish animation has been reached once, and it waits
    /// for SoundManager to finish loading the clip.
    /// </summary>
    IEnumerator PlayAnimationOpen()
    {
        if (!IsShowFinishAnimation)
        {
            yield return StartCoroutine(SoundManager._Instance.WaitLoadSound(Opening));
            Opening.Play();
        }
        yield return new WaitForSeconds(timeWaite );
        ActiveShowAnimation(true);
    }

    /// <summary>
    /// On the first time ever, decided by a stored preference, the first-time explanation dialog
    /// opens with FinishAnimation as its callback. The preference is written before that dialog
    /// opens, so it appears only once; on every later run the buttons unlock at once.
    /// </summary>
    private void ShowFinishAnimation()
    {
        bool isShowMessage = SF.Get<UserPreferenceService>().GetBool(GameDefine.FIST_SR_SHOW_MESSAGE, false);
        if(!isShowMessage)
        {
            SF.Get<UserPreferenceService>().SetBool(GameDefine.FIST_SR_SHOW_MESSAGE, true);
            var specialRewardId = SF.Get<MasterAppSettingService>().GetConfig<CommonResource>().SpecialRewardId;
            SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_FIST_TIME_SPECIAL_REWARD, DialogContext.CreateCallBacks( new BaseContext.Callback(FinishAnimation)), specialRewardId);
        }
        else
        {
            FinishAnimation(null);
        }
    }

    private void FinishAnimation(params object[] args)
    {
        IsShowFinishAnimation = true;
    }
    /// <summary>
    /// Called when [click ok].
    /// </summary>
    public void OnClickOk()
    {
        // Ignored until the finish animation has unlocked the buttons, or while a claim is already
        // open.
        if (!IsShowFinishAnimation || isOpen)
        {
            return;
        }
        SceneManager.Instance.ShowLoading(true, true);
        isOpen = true;
        StartCoroutine("AcceptSpecialReward");
    }
    
    /// <summary>
    /// Yields a frame between steps. On success, the diamond count is reloaded from the database
    /// and the reveal starts. When diamonds run short, this dialog hides, a message opens, then the
    /// buy-coin dialog, whose callback reopens this dialog with OnCloseNotEnoughDiamond attached.
    /// Any other failure closes the dialog with Ok.
    /// </summary>
    IEnumerator AcceptSpecialReward()
    {
        SpecialRewardService.SpecialRewardResult result = SF.Get<SpecialRewardService>().ReceiveSpecialReward();
        yield return null;
                
        if (result.result == BusinessResult.SUCCESS)
        {
            UserInfo userInfo = SF.Get<UserInfoService>().FindOneFromDB();
            yield return null;
            if (userInfo != null)
            {
                SceneManager.Instance.HeaderViewModel.Diamond = userInfo.Diamond;
                yield return null;
            }
            StartCoroutine(PlayAnimation(result));
        }
        else if (result.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_DIAMOND)
        {
            SceneManager.Instance.HideLoading();
            Hide();
            isOpen = false;
            SceneManager.Instance.ShowMessageDialog(GameDefine.NOT_ENOUGH_DIAMOND_MESSAGE, string.Empty, (ps) => {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_BUY_COIN, DialogContext.CreateCallBacks(
                   (ok) => {
                       SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SPECIAL_REWARD, DialogContext.CreateCallBacks(new BaseContext.Callback(OnCloseNotEnoughDiamond)));
                  }));
            });
        }
        else
        {
            SceneManager.Instance.HideLoading();
            DialogCallBack((int)(GameDefine.ButtonCallback.Ok));
            ActiveShowAnimation(false);
        }
    }

    /// <summary>
    /// Tells the quest reward scene that this dialog closed, but only when that scene is the
    /// current state.
    /// </summary>
    public void OnCloseNotEnoughDiamond(params object[] args)
    {
        if(SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_QUEST_REWARD)
        {
            SceneQuestRewardViewModel sceneQuestRewardViewModel = (SceneQuestRewardViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_QUEST_REWARD);
            sceneQuestRewardViewModel.OnCloseDialogSpecialReward();
        }
    }

    IEnumerator PlayAnimation(SpecialRewardService.SpecialRewardResult result)
    {
        // Runs when the chest's show-reward trigger finishes. Both delays count from that moment:
        // with a 2 s Ending clip and a 3 s animation, the icons are built at 1.5 s and the reveal
        // starts at 2.25 s. ShowResult indexes the lists that LoadIcon fills, so LoadIcon's delay
        // has to be the shorter one.
        Action callBack = () => {
            Ending.Play();          
            Invoke("OnShowResult", Ending.clip.length + 0.25f);
            Invoke("LoadIcon", animationShowReward.length - 1.5f);
        };
        yield return null;
        monsters = result.userMonsterLst;
        yield return null;
        materials = result.ListUserMaterial();
        yield return null;
        skills = result.userSkillJewelLst;
        yield return null;
        SceneManager.Instance.HideLoading();
        playAnimationIdleSpecialReward.PlayTriggerShowReward(callBack);
    }

    /// <summary>
    /// Destroys earlier icon objects, then builds one icon per won item.
    /// </summary>
    public void LoadIcon()
    {
        ClearResult();
        int count = materials.Count + monsters.Count + skills.Count;
        for (int i = 0; i < count; i++)
        {          
            GameObject icon = (GameObject)Instantiate(IconPrefab);
            icon.SetActive(true);
            // Inserting at i puts the new icons at the front indices 0 to count−1, which are the
            // positions the code below and ShowResult use.
            listIconResult.Insert(i, icon);
            listImageResult.Insert(i, icon.GetComponent<Image>());
            listAnimatorResult.Insert(i, icon.GetComponent<Animator>());
            icon.transform.localScale = new Vector3(1, 1, 1);
        }
        if(monsters != null && monsters.Count > 0)
        {
            for (int i = 0; i < monsters.Count; i++)
            {
                // Monster rarity 1 or 2 uses monster1, 3 uses monster2, and any other value uses
                // monster3.
                switch (monsters[i].userMonster.Rarity)
                {
                    case 1:
                    case 2:
                        listImageResult[i].sprite = monster1;
                        break;
                    case 3:
                        listImageResult[i].sprite = monster2;
                        break;
                    default:
                        listImageResult[i].sprite = monster3;
                        break;
                }
                listIconResult[i].transform.SetParent(rootIconresult);
            }
        }
        if (materials != null && materials.Count > 0)
        {
            for (int i = 0; i < materials.Count; i++)
            {
                // Material icons come after the monster icons, so their index is offset by
                // monsters.Count.
                listImageResult[i + monsters.Count].sprite = materialIcon;
                listIconResult[i + monsters.Count].transform.SetParent(rootIconresult);
            }
        }
        if (skills != null && skills.Count > 0)
        {
            for (int i = 0; i < skills.Count; i++)
            {
                // Skill icons come after monsters and materials. Rarity ONE or TWO uses skill1,
                // THREE uses skill2, and anything else uses skill3.
                switch (skills[i].userSkillJewel.RarityType)
                {
                    case RarityTypeEnum.ONE:
                    case RarityTypeEnum.TWO:
                        listImageResult[i + monsters.Count + materials.Count].sprite = skill1;
                        break;
                    case RarityTypeEnum.THREE:
                        listImageResult[i + monsters.Count + materials.Count].sprite = skill2;
                        break;
                    default:
                        listImageResult[i + monsters.Count + materials.Count].sprite = skill3;
                        break;
                }
                listIconResult[i + monsters.Count + materials.Count].transform.SetParent(rootIconresult);
            }
        }
    }

    public void OnShowResult()
    {
        StartCoroutine("ShowResult");
    }
    IEnumerator ShowResult()
    {
        // Left padding is (4 − total items) × 60 + 90, so fewer items shift right. For example, 2
        // items give 210, 4 give 90 and 6 give −30.
        this.gridLayoutGroup.padding.left = (4 - (materials.Count + monsters.Count + skills.Count)) * 60 + 90;
        for (int i = 0; i < monsters.Count; i++)
        {
            listAnimatorResult[i].SetTrigger("SHOW");
            PlaySFX(sfx_59, false, 0.5f);
            yield return new WaitForSeconds(0.2f);
            // Only new monsters of rarity above 3 that have not been animated in this reveal
            // switch to the new-monster scene. The coroutine then waits until PassParams or
            // AfterShow clears isShowMonsterNew after this dialog returns.
            if (monsters[i].isNew && isViewAnimation(monsters[i]) && monsters[i].userMonster.Rarity > 3)
            {
              
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ANIMATION_NEW_MONSTER, GameDefine.INDEX_FOR_QUEST_RESULT, monsters[i].userMonster);
                yield return new WaitForSeconds(0.4f);
                listMonster.Add(monsters[i]);
                listTempMonster.Add(monsters[i]);
                isShowMonsterNew = true;
                while (isShowMonsterNew)
                {
                    yield return new WaitForSeconds(0.5f);
                }
            }
            else
            {
                listMonster.Add(monsters[i]);
            }
            yield return new WaitForSeconds(0.8f);
        }
        for (int i = 0; i < materials.Count; i++)
        {
            listAnimatorResult[i + monsters.Count].SetTrigger("SHOW");
            PlaySFX(sfx_59, false, 0.5f);
            yield return new WaitForSeconds(0.1f);
            listMaterials.Add(materials[i]);
            yield return new WaitForSeconds(0.8f);
        }
        for (int i = 0; i < skills.Count; i ++)
        {
            listAnimatorResult[i + monsters.Count + materials.Count].SetTrigger("SHOW");
            PlaySFX(sfx_59, false, 0.5f);
            yield return new WaitForSeconds(0.1f);
            // Skills with RarityTypeInt 5 or 6 open the jewel skill detail dialog. The reveal
            // polls until its callback, ContinuteShowSkill, clears isShowSkillDetail.
            if (skills[i].userSkillJewel.RarityTypeInt == 5 || skills[i].userSkillJewel.RarityTypeInt == 6)
            {
                isShowSkillDetail = true;
                yield return new WaitForSeconds(0.25f);
                SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_JEWEL_SKILL_DETAIL, DialogContext.CreateCallBacks(new BaseContext.Callback(ContinuteShowSkill)), skills[i]);
                yield return new WaitForSeconds(0.5f);
                listSkills.Add(skills[i]);
                while (isShowSkillDetail)
                {
                    yield return new WaitForSeconds(0.5f);
                }
            }
            else
            {
                listSkills.Add(skills[i]);
                yield return new WaitForSeconds(0.8f);
            }

        }
        
        yield return new WaitForSeconds(0.8f);
        
        IsDone = true;
    }

    public void ContinuteShowSkill(object[] param)
    {
        isShowSkillDetail = false;
    }
    void PlaySFX(AudioSource audioSource, bool isDucking = false, float value = 0.5f)
    {
        if (audioSource != null)
        {
            SoundManager._Instance.PlayWithDucking(audioSource, isDucking, value);
        }
    }

    #endregion method Custom

    #region Method Binding
    public void OnClickClose()
    {
        // By operator precedence this reads "not finished, or (claim open and reveal not done)".
        // Close is therefore blocked before the buttons unlock and during an unfinished reveal.
        // Before any claim it removes the reward without claiming it.
        if (!IsShowFinishAnimation || isOpen && !IsDone)
        {
            return;
        }
        isOpen = true;
        MasterSpecialReward = null;
        SF.Get<SpecialRewardService>().RemoveSpecialReward(true);
        DialogCallBack((int)(GameDefine.ButtonCallback.Ok));
        ActiveShowAnimation(false);
    }
    #endregion Method Binding

    bool isShowSkillDetail = false;
    //function helper
    bool isViewAnimation(UserMonsterNew monster)
    {
        if (listTempMonster !=null)
            {
                for (var y = 0; y < listTempMonster.Count ; y ++)
                {
                    if (listTempMonster[y].userMonster.MasterMonster.Id == monster.userMonster.MasterMonster.Id)
                        {
                            return false;
                        }
                    
                }
            }
            else
            {
                return true;
            }
            return true;
    }
    /// <summary>
    /// Destroys the icon GameObjects, but the lists keep their entries.
    /// </summary>
    void ClearResult()
    {
        if (listIconResult != null)
        {
            if (listIconResult.Count > 0)
            {
                for (int i = 0; i < listIconResult.Count; i ++)
                {
                    Destroy(listIconResult[i]);
                }
            }
        }
    }
}
