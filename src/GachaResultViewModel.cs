/*
 * Shows the outcome of a gacha draw: PassParams receives the drawn monsters, skill jewels and
 * optional materials and builds one icon per item. ImageIcon then picks each icon's frame sprite
 * by rarity and parents it under the panel for its kind. ShowResult reveals the items through
 * per-item coroutines and appends each one to the bound observable lists. It pauses for a
 * new-monster animation scene or a skill detail dialog until a callback clears a wait flag. At the
 * end it sets IsDone and may show a tutorial or mission dialog, and OnClickOKGachaResult picks the
 * scene to return to from flags on CommonLogicManager.
 */
using AppData;
using Foundation.Databinding.View;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Foundation.Databinding.Model;
using Foundation.Databinding;

public class GachaResultViewModel : SceneContext
{

	/// <summary>
	/// A single argument only clears isShowMonsterNew, which ends the wait loop in ShowMonster, and
	/// keeps the current icons. Any longer array rebuilds the result and expects: [0] the monster
	/// list, [1] the skill jewel list, [2] the turn count, [3] the gacha id and, when there are at
	/// least seven entries, [6] the material list.
	/// </summary>
	public override void PassParams (params object[] args)
	{
		base.PassParams (args);
        // The bound view reads IsDone. It stays false until OnShowOkButton runs at the end of the
        // reveal.
        IsDone = false;
        if (args != null && args.Length == 1)
        {
            isShowMonsterNew = false;
            return;
        }

        if (args != null && args.Length >0)
        {
            // Icons from an earlier result are destroyed before the lists are cleared, so their
            // GameObjects are not left in the scene.
            if (listIconResult != null && listIconResult.Count > 0)
            {
                for(int i = 0; i < listIconResult.Count; i++)
                {
                    Destroy(listIconResult[i]);
                }
            }

            listSkillJewel.Clear();
            listMonster.Clear();
            listMaterials.Clear();

            listIconResult.Clear();
            monsters.Clear();
            skillJewels.Clear();
            materials.Clear();


            // These are direct casts, so an argument of another type throws InvalidCastException.
            // With fewer than seven arguments, materials keeps the empty list cleared above.
            monsters = (List<UserMonsterNew>)args[0];
            skillJewels = (List<UserSkillJewelNew>)args[1];

            if (args.Length >= 7)
            {
                materials = (List<UserMaterial>)args[6];
            }

            numberTurn = (int)args[2];
            gachaID = (string)args[3];

            // For example, 2 monsters, 1 jewel and 0 materials give 3 icons: indexes 0 and 1 are
            // monsters and index 2 is the jewel. ImageIcon and the Show coroutines rely on this
            // order.
            int countList = monsters.Count + skillJewels.Count + materials.Count;
            for (int i =0; i < countList; i++)
            {
                GameObject icon = Instantiate(IconPrefab);
                icon.SetActive(true);
                // Inserting at i puts this call's Image and Animator at indexes 0 to countList-1
                // of their lists, in step with listIconResult, because those two lists are not
                // cleared above.
                listIconResult.Insert(i, icon);

                listImageResult.Insert(i, icon.GetComponent<Image>());
                listAnimatorResult.Insert(i, icon.GetComponent<Animator>());

                icon.transform.localScale = new Vector3(1, 1, 1);
            }

            // ImageIcon sets up the panels and then starts the reveal coroutine.
            ImageIcon();
        }
	}

    /// <summary>
    /// Handles the three kinds in turn, each with its own offset into the shared icon lists.
    /// Monsters use i, skill jewels use i + monsters.Count, and materials use i + monsters.Count +
    /// skillJewels.Count. An empty kind hides its title, panel and result title objects.
    /// </summary>
    public void ImageIcon()
    {
        if (monsters != null && monsters.Count > 0)
        {
            gPanelTitleMonster.SetActive (true);
			gPanelMonster.SetActive (true);
            gPanelTitleMonsterResult.SetActive(true);
            for (int i = 0; i < monsters.Count; i++)
            {
                // Rarity 1 and 2 share monster1 and 3 uses monster2. Every other value, 0
                // included, uses monster3.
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
                listIconResult[i].transform.SetParent(gPanelMonster.transform);
            }
            

		} else 
		{
			gPanelTitleMonster.SetActive (false);
			gPanelMonster.SetActive (false);
            gPanelTitleMonsterResult.SetActive(false);
        }

		if (skillJewels != null && skillJewels.Count > 0)
        {
			gPanelTitleSkill.SetActive (true);
			gPanelSkill.SetActive (true);
            gPanelTitleSkillResult.SetActive(true);
            for (int i = 0; i < skillJewels.Count; i++)
            {
                switch (skillJewels[i].userSkillJewel.RarityType)
                {
                    case RarityTypeEnum.ONE:
                    case RarityTypeEnum.TWO:
                        listImageResult[i + monsters.Count].sprite = skill1;
                        break;
                    case RarityTypeEnum.THREE:
                        listImageResult[i + monsters.Count].sprite = skill2;
                        break;
                    default:
                        listImageResult[i + monsters.Count].sprite = skill3;
                        break;
                }
                listIconResult[i + monsters.Count].transform.SetParent(gPanelSkill.transform);
            }
            
		} else 
        {
			gPanelTitleSkill.SetActive (false);
			gPanelSkill.SetActive (false);
            gPanelTitleSkillResult.SetActive(false);
        }

		if (materials != null && materials.Count > 0)
        {
			gPanelTitleMaterial.SetActive (true);
			gPanelMaterial.SetActive (true);
            gPanelTitleMaterialResult.SetActive(true);
            for (int i = 0; i < materials.Count; i++)
            {
                // The sprite is chosen by the master material Id parsed as an integer, minus one,
                // so Id "1" uses listMaterial[0]. A non-numeric Id throws FormatException, and an
                // Id above the array length throws IndexOutOfRangeException.
                listImageResult[i + monsters.Count + skillJewels.Count].sprite = listMaterial[int.Parse(materials[i].MasterMaterial.Id) - 1];
                listIconResult[i + monsters.Count + skillJewels.Count].transform.SetParent(gPanelMaterial.transform);
            }
		} else 
		{
			gPanelTitleMaterial.SetActive (false);
			gPanelMaterial.SetActive (false);
            gPanelTitleMaterialResult.SetActive(false);
        }

        // This is true only when exactly one kind has items. Three monsters alone give true, three
        // monsters and one jewel give false, and an empty result gives false.
        if ((monsters.Count>0 && skillJewels.Count == 0 && materials.Count ==0)
            || (monsters.Count==0 && skillJewels.Count >0 && materials.Count ==0)
            || (monsters.Count==0 && skillJewels.Count ==0 && materials.Count >0))
        {
            gOneKindOfType.SetActive(true);
        } else
        {
            gOneKindOfType.SetActive(false);
        }
        // The coroutine is started by name with 0 as its start index, so the monster reveal begins
        // at the first monster.
        StartCoroutine("ShowResult", 0);
    }

    /// <summary>
    /// For a friend gacha it waits an extra 0.5s and plays the sound once, then starts every item
    /// coroutine without waiting, so all icons appear together. Other gachas yield on each item, so
    /// items appear one after another. A plain monster, for example, takes 0.2s + 0.8s = 1.0s.
    /// </summary>
    IEnumerator ShowResult(int index)
    {
        MasterGacha masterGacha = SF.Get<GachaService>().FindById(gachaID);
        bool isGachaFriend = masterGacha != null && masterGacha.GachaType == GachaTypeEnum.FRIEND_GACHA;

        yield return new WaitForSeconds(0.5f);

        if (isGachaFriend)
        {
            yield return new WaitForSeconds(0.5f);
            PlaySFX(sfx_59, false, 0.5f);
        }

        // The index argument offsets only the monster loop. The skill and material loops start at
        // 0.
        for (int monsterIndex = index; monsterIndex < monsters.Count; monsterIndex++)
        {
            if (isGachaFriend)
            {
                StartCoroutine(ShowMonster(masterGacha, monsterIndex));
            }
            else
            {
                yield return StartCoroutine(ShowMonster(masterGacha, monsterIndex));
            }
        }

        for (int skillIndex=0; skillIndex < skillJewels.Count; skillIndex ++)
        {
            if (isGachaFriend)
            {
                StartCoroutine(ShowSkill(masterGacha, skillIndex));
            }
            else
            {
                yield return StartCoroutine(ShowSkill(masterGacha, skillIndex));
            }
        }

        for (int masterialIndex = 0; masterialIndex < materials.Count; masterialIndex++)
        {
            if (isGachaFriend)
            {
                StartCoroutine(ShowMasterial(masterGacha, masterialIndex));
            }
            else
            {
                yield return StartCoroutine(ShowMasterial(masterGacha, masterialIndex));
            }
        }

        // Friend draws did not wait on the item coroutines, so this pause gives them time to run
        // before the OK step.
        if (isGachaFriend)
        {
            yield return new WaitForSeconds(0.8f);
        }

        // The tutorial dialog needs three things: the tutorial record exists, the main tutorial is
        // finished, and ShowMonster has seen a rarity-5 monster. The flag is cleared so the dialog
        // shows once for that flag. The dialog's callback is OnShowOkButton, so IsDone becomes
        // true only after it closes.
        MasterCustomTutorial masterCustom = cutomTutorialService.GetCustomTutorial(CustomTutorialType.FIRST_GACHA_FIVE_STAR);
        if (masterCustom != null && TutorialManager.IsFinishTutorial
            && isShowCustomTutorial)
        {
            bool isAlwarysShow = true;
            isShowCustomTutorial = false;
            SceneManager.Instance.ShowCustomDialog(
                ContextEnum.DIALOG_CUSTOM_TUTORIAL,
                        DialogContext.CreateCallBacks(this.OnShowOkButton),
                        new object[] { masterCustom, isAlwarysShow });
        }
        else
        {
            OnShowOkButton(null);
        }
    }

    /// <summary>
    /// Fires the icon's SHOW trigger, and for non-friend gachas plays the sound. It waits 0.2s,
    /// then may hand over to the new-monster animation scene, and always ends with a 0.8s pause.
    /// </summary>
    private IEnumerator ShowMonster(MasterGacha masterGacha, int monsterIndex)
    {
        listAnimatorResult[monsterIndex].SetTrigger("SHOW");
        if (masterGacha == null || masterGacha.GachaType != GachaTypeEnum.FRIEND_GACHA)
        {
            PlaySFX(sfx_59, false, 0.5f);
        }
        yield return new WaitForSeconds(0.2f);

        // A rarity of exactly 5 sets the flag that ShowResult checks for the five-star tutorial.
        if (monsters[monsterIndex].userMonster.Rarity == 5
                    && !isShowCustomTutorial)
        {
            isShowCustomTutorial = true;
        }

        // The animation runs only for rarity 5 or higher and only for the first copy of a master
        // monster in this result. listTempMonster records copies already shown, so a second
        // identical monster skips the animation.
        if (isViewAnimation(monsters[monsterIndex]) && monsters[monsterIndex].userMonster.Rarity >= 5)
        {
            if (masterGacha == null || masterGacha.GachaType != GachaTypeEnum.FRIEND_GACHA)
            {
                // The 1-based position and the user monster are passed to the animation scene.
                // That scene's return is expected to call PassParams with one argument, which
                // clears isShowMonsterNew.
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ANIMATION_NEW_MONSTER, monsterIndex + 1, monsters[monsterIndex].userMonster);
                yield return new WaitForSeconds(0.4f);

                // The monster joins the bound list before the wait, so the result list already
                // holds it when the animation scene returns.
                listMonster.Add(monsters[monsterIndex]);
                listTempMonster.Add(monsters[monsterIndex]);

                isShowMonsterNew = true;
                // Polls every 0.5s. The reveal stays here until isShowMonsterNew is set back to
                // false.
                while (isShowMonsterNew)
                {
                    yield return new WaitForSeconds(0.5f);
                }
            }
            else
            {
                listMonster.Add(monsters[monsterIndex]);
            }
        }
        else
        {
            listMonster.Add(monsters[monsterIndex]);
        }
        yield return new WaitForSeconds(0.8f);
    }

    /// <summary>
    /// Materials play no sound and take 0.1s + 0.8s. Their icon index follows all monsters and
    /// skill jewels.
    /// </summary>
    private IEnumerator ShowMasterial(MasterGacha masterGacha, int masterialIndex)
    {
        listAnimatorResult[masterialIndex + skillJewels.Count + monsters.Count].SetTrigger("SHOW");
        yield return new WaitForSeconds(0.1f);
        listMaterials.Add(materials[masterialIndex]);
        yield return new WaitForSeconds(0.8f);
    }

    private IEnumerator ShowSkill(MasterGacha masterGacha, int skillIndex)
    {
        listAnimatorResult[skillIndex + monsters.Count].SetTrigger("SHOW");
        if (masterGacha == null || masterGacha.GachaType != GachaTypeEnum.FRIEND_GACHA)
        {
            PlaySFX(sfx_59, false, 0.5f);
        }
        yield return new WaitForSeconds(0.1f);

        bool showSkillDetail = false;
        // A rarity of 6 always opens the detail dialog. A rarity of 5 opens it unless the gacha is
        // a multi-skill or rare-skill gacha, so a 5 from an unknown gacha (null) still opens it.
        // Lower rarities skip the dialog.
        if (skillJewels[skillIndex].userSkillJewel.RarityTypeInt == 6)
        {
            showSkillDetail = true;
        }
        else if (skillJewels[skillIndex].userSkillJewel.RarityTypeInt == 5)
        {
            showSkillDetail = true;
            if (masterGacha != null)
            {
                if (masterGacha.GachaType == GachaTypeEnum.MULTI_SKILL_GACHA
                    || masterGacha.GachaType == GachaTypeEnum.RARE_SKILL_GACHA)
                {
                    showSkillDetail = false;
                }
            }
        }

        if (showSkillDetail)
        {
            // The flag is set before the dialog opens. ContinuteShowSkill, the dialog's callback,
            // clears it and so releases the polling loop below.
            isShowSkillDetail = true;
            yield return new WaitForSeconds(0.25f);
            SceneManager.Instance.ShowCustomDialog(
                ContextEnum.DIALOG_JEWEL_SKILL_DETAIL,
                        DialogContext.CreateCallBacks(this.ContinuteShowSkill),
                        new object[] { skillJewels[skillIndex] });

            yield return new WaitForSeconds(0.5f);
            listSkillJewel.Add(skillJewels[skillIndex]);

            while (isShowSkillDetail)
            {
                yield return new WaitForSeconds(0.5f);
            }
        }
        else
        {
            listSkillJewel.Add(skillJewels[skillIndex]);
            yield return new WaitForSeconds(0.8f);
        }
    }

    /// <summary>
    /// Reached directly from ShowResult or as the tutorial dialog's callback. Clearing
    /// listTempMonster lets the next draw animate the same monsters again.
    /// </summary>
    public void OnShowOkButton(object[] param)
    {
        IsDone = true;

        listTempMonster.Clear();

        MissionService missionService = SF.Get<MissionService>();

        // review field
        UserMission review = missionService.GetUserMission(GameDefine.MISSION_15);
        // The mission is offered only when it is NEW and active. _masterMission is stored for
        // PostReview, the dialog's callback.
        if (review != null && review.StatusType == MissionStatusTypeEnum.NEW && review.IsActived == true)
        {
            _masterMission = review.MasterMission;
            SceneManager.Instance.ShowCustomDialog(
                ContextEnum.DIALOG_START_MISSION,
                        DialogContext.CreateCallBacks(this.PostReview),
                        new object[] { review.MasterMission });

            missionService.GetDetailMission(review.Id);
        }
    }

    /// <summary>
    /// Walks the redirect entries in order and stops at the first one whose DeviceType is ALL or
    /// matches the running player: Android, iPhone or Windows. If that entry has a URL, it opens
    /// it, completes the mission and goes back one scene. An empty URL ends the search with no
    /// action. For example, with [IOS, ALL] on Android the IOS entry is skipped and the ALL entry
    /// is used.
    /// </summary>
    public void PostReview (params object[] args)
    {
        if (_masterMission == null)
        {
            return;
        }

        if (_masterMission.RedirectUrlList != null)
        {
            for (int i = 0; i < _masterMission.RedirectUrlList.Count; i++)
            {
                if (_masterMission.RedirectUrlList[i].DeviceType == DeviceTypeEnum.ALL)
                {
                    if (!string.IsNullOrEmpty(_masterMission.RedirectUrlList[i].Url))
                    {
                        Application.OpenURL(_masterMission.RedirectUrlList[i].Url);
                        SF.Get<MissionService>().CompleteMission(_masterMission.Id, 0);
                        SceneManager.Instance.SwitchBackState();
                    }
                    return;
                }

                if (_masterMission.RedirectUrlList[i].DeviceType == DeviceTypeEnum.ANDROID && Application.platform == RuntimePlatform.Android)
                {
                    if (!string.IsNullOrEmpty(_masterMission.RedirectUrlList[i].Url))
                    {
                        Application.OpenURL(_masterMission.RedirectUrlList[i].Url);
                        SF.Get<MissionService>().CompleteMission(_masterMission.Id, 0);
                        SceneManager.Instance.SwitchBackState();
                    }
                    return;
                }

                if (_masterMission.RedirectUrlList[i].DeviceType == DeviceTypeEnum.IOS && Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    if (!string.IsNullOrEmpty(_masterMission.RedirectUrlList[i].Url))
                    {
                        Application.OpenURL(_masterMission.RedirectUrlList[i].Url);
                        SF.Get<MissionService>().CompleteMission(_masterMission.Id, 0);
                        SceneManager.Instance.SwitchBackState();
                    }
                    return;
                }
                
                if (_masterMission.RedirectUrlList[i].DeviceType == DeviceTypeEnum.PC && Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    if (!string.IsNullOrEmpty(_masterMission.RedirectUrlList[i].Url))
                    {
                        Application.OpenURL(_masterMission.RedirectUrlList[i].Url);
                        SF.Get<MissionService>().CompleteMission(_masterMission.Id, 0);
                        SceneManager.Instance.SwitchBackState();
                    }
                    return;
                }
            }
        }
    }
    /// <summary>
    /// Returns false when a monster with the same master Id was already animated in this result. A
    /// null listTempMonster counts as empty.
    /// </summary>
    private bool isViewAnimation(UserMonsterNew monster)
    {
        if (listTempMonster != null)
        {
            for (int i = 0; i < listTempMonster.Count; i++)
            {
                if (listTempMonster[i].userMonster.MasterMonster.Id == monster.userMonster.MasterMonster.Id)
                {
                    return false;
                }
            }
        }
        return true;
    }

	public GameObject gPanelTitleMonster;
	public GameObject gPanelMonster;

	public GameObject gPanelTitleSkill;
	public GameObject gPanelSkill;

	public GameObject gPanelTitleMaterial;
	public GameObject gPanelMaterial;

    /// <summary>
    /// These are shown and hidden together with the matching title and panel objects above.
    /// </summary>
    public GameObject gPanelTitleMonsterResult;
    public GameObject gPanelTitleSkillResult;
    public GameObject gPanelTitleMaterialResult;

    public GameObject gOneKindOfType;

	/// <summary>
	/// These are bound to the view and filled item by item during the reveal, not all at once in
	/// PassParams.
	/// </summary>
	public ObservableCollection<UserMonsterNew> listMonster = new ObservableCollection<UserMonsterNew>();
	public ObservableCollection<UserSkillJewelNew> listSkillJewel  = new  ObservableCollection<UserSkillJewelNew>();
	public ObservableCollection<UserMaterial> listMaterials = new ObservableCollection<UserMaterial> ();

	public Sprite skill1;
	public Sprite skill2;
	public Sprite skill3;

	public Sprite monster1;
	public Sprite monster2;
	public Sprite monster3;

	/// <summary>
	/// This array is indexed by the material's master Id minus one.
	/// </summary>
	public Sprite[] listMaterial;

	public GameObject IconPrefab;

    /// <summary>
    /// These hold the items from PassParams. Their counts set the index offsets into the icon
    /// lists.
    /// </summary>
    private List<UserMonsterNew> monsters = new List<UserMonsterNew>();
	private List<UserSkillJewelNew> skillJewels = new List<UserSkillJewelNew>();
	private List<UserMaterial> materials = new List<UserMaterial>();
    private List<UserMonsterNew> listTempMonster = new List<UserMonsterNew>();

    /// <summary>
    /// These three lists run in parallel: index i in each refers to the same icon.
    /// </summary>
    public List<GameObject> listIconResult = new List<GameObject>();
    private List<Image> listImageResult = new List<Image>();
    private List<Animator> listAnimatorResult = new List<Animator>();

    /// <summary>
    /// A value greater than 1 selects the batch price when returning to the gacha scene.
    /// </summary>
    public int numberTurn;
    public string gachaID;

    public AudioSource sfx_59;

    /// <summary>
    /// The alpha of this material's _FaceColor and _UnderlayColor is tweened to make the skill name
    /// blink.
    /// </summary>
    public Material customMaterialForSkilLName;
    private LTDescr leanTweenSkillName;
    IEnumerator coroutineSkillName;

    private bool _isDone;
    /// <summary>
    /// The setter notifies the binding layer, so the view reacts when the reveal finishes.
    /// </summary>
    public bool IsDone
    {
        get { return _isDone; }
        set
        {
            _isDone = value;
            NotifyProperty("IsDone", value);
        }
    }


    /// <summary>
    /// These are wait flags polled by ShowSkill and ShowMonster and cleared by dialog and scene
    /// callbacks.
    /// </summary>
    private bool isShowSkillDetail;
    private bool isShowMonsterNew;

    private bool isShowCustomTutorial;
    private AppData.MasterMission _masterMission;

    private CustomTutorialService cutomTutorialService = SF.Get<CustomTutorialService>();

    protected override IEnumerator HideTransition ()
	{
        yield return null;
        yield return StartCoroutine(FadeOut());
    }

	protected override FooterButtonType ActiveFooterButton {
		get {
			return FooterButtonType.GACHA;
		}
	}

	protected override IEnumerator ShowTransition ()
	{
        yield return null;
        yield return StartCoroutine(FadeIn());
    }

	/// <summary>
	/// A null source is skipped, so an unassigned sfx_59 plays nothing.
	/// </summary>
	private void PlaySFX(AudioSource audioSource ,
		bool isDucking = false,
		float value = 0.5f)
	{
		if (audioSource != null) {
			SoundManager._Instance.PlayWithDucking (audioSource, isDucking, value);
		}
	}

    public void ContinuteShowSkill(object[] param)
    {
        isShowSkillDetail = false;
    }

    /// <summary>
    /// Ignored during the 5-day skill gacha. Otherwise it reloads the user monster by Id and opens
    /// its detail in GACHARESULT mode, or does nothing if no monster is found.
    /// </summary>
    public void OnHoldMonsterIcon(BindingContext bind)
	{
		if (CommonLogicManager.Instance.IsPlay5DayGachaSkill) {
			return;
		}

        var monster = bind.DataInstance as UserMonsterNew;
        if (monster != null)
        {
            UserMonster userMonster = SF.Get<MonsterService>().GetUserMonsterById(monster.userMonster.Id);

            if (userMonster != null)
            {
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL,
                    userMonster, null, MonsterDetailView.DetailType.GACHARESULT, true);
            }
        }
	}

	/// <summary>
	/// Ignored during the 5-day skill gacha. Otherwise it reloads the jewel by Id through the CRUD
	/// layer and opens its detail only if found.
	/// </summary>
	public void OnHoldSkillIcon(BindingContext bind)
	{
		if (CommonLogicManager.Instance.IsPlay5DayGachaSkill) {
			return;
		}
        var skill = bind.DataInstance as UserSkillJewelNew;
        if (skill != null)
        {
            UserSkillJewel userSkillTemp = CRUDFactory.GetCRUDByModel<UserSkillJewel>().FindById(skill.userSkillJewel.Id);
            if (userSkillTemp != null)
            {
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SKILL_JEWEL_DETAIL,
                    userSkillTemp, false, null, null, true);
            }
        }

		
	}

	/// <summary>
	/// Checks run in a fixed order: ticket gacha returns, then the gacha campaign, then the 5-day
	/// skill gacha, then the one-time diamond purchase, then the default. The first branch that
	/// switches scene returns.
	/// </summary>
	public void OnClickOKGachaResult ()
    {
        if (CommonLogicManager.Instance.BackFromGachaResult != ContextEnum.NONE)
        {
            MasterGacha gacha = SF.Get<GachaService>().FindById(gachaID);
            if (gacha != null && gacha.IsForTicket)
            {
                if (CommonLogicManager.Instance.BackFromGachaResult == ContextEnum.SCENE_PRESENT)
                {
                    SceneManager.Instance.SwitchState(CommonLogicManager.Instance.BackFromGachaResult);
                    return;
                }
                else if (CommonLogicManager.Instance.BackFromGachaResult == ContextEnum.SCENE_MISSION)
                {
                    PageType pageType;
                    // Maps the saved mission page to a page type, and any unlisted status falls
                    // back to PAGE_1.
                    switch (CommonLogicManager.Instance.CurPageStatus)
                    {
                        case MissionViewModel.MissionPageStatus.PageMain:
                            pageType = PageType.PAGE_1;
                            break;
                        case MissionViewModel.MissionPageStatus.PageSub:
                            pageType = PageType.PAGE_2;
                            break;
                        case MissionViewModel.MissionPageStatus.PageGuild:
                            pageType = PageType.GUILD;
                            break;
                        default:
                            pageType = PageType.PAGE_1;
                            break;
                    }
                    SceneManager.Instance.SwitchState(CommonLogicManager.Instance.BackFromGachaResult, pageType);
                    return;
                }
            }
        }


        // The flag is cleared before leaving, so the next OK press skips this branch.
        if (CommonLogicManager.Instance.IsPlayGachaCampaign == true)
        {
            CommonLogicManager.Instance.IsPlayGachaCampaign = false;
            SceneManager.Instance.SwitchState(CommonLogicManager.Instance.backScene);
            return;
        }

        // The 5-day mode continues while an active GACHA_SKILL_BATCH campaign exists. Otherwise
        // the flag is cleared and the checks below still run.
        if(CommonLogicManager.Instance.IsPlay5DayGachaSkill)
        {
            UserGachaCampaign userCampain = SF.Get<GachaCampaignService>().GetActiveGachaCampaign(GachaCampaignTypeEnum.GACHA_SKILL_BATCH, GachaShowTypeEnum.GACHA);
            if (userCampain != null)
            {
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_GACHA);
                return;
            }
            CommonLogicManager.Instance.IsPlay5DayGachaSkill = false;
        }

        if (!CommonLogicManager.Instance.isOneTimeBuyDiamond)
        {
            MasterGacha masterGacha = SF.Get<GachaService>().FindById(gachaID);
            if (masterGacha != null)
            {
                // For example, numberTurn 10 passes BatchPrice and numberTurn 1 passes Price.
                var price = (numberTurn > 1) ? masterGacha.BatchPrice : masterGacha.Price;
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_GACHA, masterGacha, price, numberTurn);
            }
            else
            {
                // An unknown gacha id clears history back to the special shop before switching to
                // it.
                SceneManager.Instance.ClearHistoryToState(ContextEnum.SCENE_SPECIAL_SHOP);
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_SPECIAL_SHOP);
            }
        }
        else
        {
            CommonLogicManager.Instance.isOneTimeBuyDiamond = false;
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_GACHA, gachaID);
        }
    }

    /// <summary>
    /// Waits for the given time, then starts the next blink in the opposite direction.
    /// </summary>
    IEnumerator OnLoopTween(bool invert, float time)
    {
        yield return new WaitForSeconds(time);
        bool invert1 = invert;
        invert1 = !invert1;
        OnBlinkSkillName(invert1);
    }

    /// <summary>
    /// Each step tweens both alphas from start to end. On completion it schedules the reverse step
    /// with a 0s delay after a fade-out, or a 1.5s delay after a fade-in. Starting with true, the
    /// text fades out over 0.25s, fades back in at once over 0.25s, holds for 1.5s, and repeats.
    /// Later steps use the default time of 0.25s.
    /// </summary>
    private void OnBlinkSkillName(bool invert, float time = 0.25f)
    {
        bool invert1 = invert;

        // Start and End values
        float start = invert1 ? 1 : 0;
        float end = invert1 ? 0 : 1;
        leanTweenSkillName = LeanTween.value(this.gameObject, start, end, time).setOnUpdate((float newVal) => {
            // Inline function to be called every update
            float val = Convert.ToSingle(newVal);

            // change _FaceColor alpha
            Color faceColor = customMaterialForSkilLName.GetColor("_FaceColor");
            faceColor.a = val;
            customMaterialForSkilLName.SetColor("_FaceColor", faceColor);

            // change _UnderlayColor alpha
            Color underlayColor = customMaterialForSkilLName.GetColor("_UnderlayColor");
            underlayColor.a = val;
            customMaterialForSkilLName.SetColor("_UnderlayColor", underlayColor);
        });
        leanTweenSkillName.setOnComplete(() => {
            coroutineSkillName = OnLoopTween(invert1, invert1 ? 0 : 1.5f);
            StartCoroutine(coroutineSkillName);
        });
    }

    /// <summary>
    /// Stops the scheduled next blink step while the screen hides.
    /// </summary>
    public override void BeforeHide()
    {
        base.BeforeHide();
        if (coroutineSkillName != null) StopCoroutine(coroutineSkillName);
    }

    /// <summary>
    /// Any pending blink step is stopped before a new loop starts, so only one scheduled loop
    /// remains. The loop begins with a fade-out.
    /// </summary>
    public override void AfterShow()
    {
        base.AfterShow();
        TweenMaterialManager.Instance.PlayTweenByName(GameDefine.SKILL_ICON_EFFECT);
        if (coroutineSkillName != null) StopCoroutine(coroutineSkillName);
        if (customMaterialForSkilLName != null)
        {
            OnBlinkSkillName(true, 0.25f);
        }
    }

    /// <summary>
    /// Drops the sprite references before the base cleanup.
    /// </summary>
    protected override void OnDestroy()
    {
        skill1 = null;
        skill2 = null;
        skill3 = null;
        monster1 = null;
        monster2 = null;
        monster3 = null;
        if (listMaterial != null && listMaterial.Length > 0)
        {
            for (int i = 0; i < listMaterial.Length; i++)
            {
                listMaterial[i] = null;
            }
        }
        base.OnDestroy();
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        LockFooter(CommonLogicManager.Instance.IsPlay5DayGachaSkill);
       
    }

    /// <summary>
    /// Locks or unlocks footer buttons 0 to 5, so FooterButtons needs at least six entries.
    /// BeforeShow locks them during the 5-day skill gacha.
    /// </summary>
    private void LockFooter(bool _isLock)
    {
        SceneManager.Instance.MainMenuViewModel.FooterButtons[0].LockButton(_isLock);
        SceneManager.Instance.MainMenuViewModel.FooterButtons[1].LockButton(_isLock);
        SceneManager.Instance.MainMenuViewModel.FooterButtons[2].LockButton(_isLock);
        SceneManager.Instance.MainMenuViewModel.FooterButtons[3].LockButton(_isLock);
        SceneManager.Instance.MainMenuViewModel.FooterButtons[5].LockButton(_isLock);
        SceneManager.Instance.MainMenuViewModel.FooterButtons[4].LockButton(_isLock);
    }
}
