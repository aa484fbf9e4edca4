/*
 * Keeps a scrollable box of skill jewel icons that is built from the user's skill jewels, filtered
 * and sorted through UserSkillJewelService. It also handles click selection up to a limit with
 * numbered order, plus disabled and removed icons, and runs blinking material tweens while the box
 * is shown. BeforeLoad streams controllers in frame-spread batches into listTemp, a cache keyed by
 * jewel Id. BeforeShow and DoSort then rebuild skillJewelListMain from that cache through
 * RefreshListSkill, or through InitListCustom when a custom filter is set. AfterShow starts the
 * blink loops and BeforeHide stops them. Callers wire behaviour in through PassParams, Setup and
 * the public click and sort actions.
 */
using AppData;
using Foundation.Databinding.Model;
using MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SkillBoxViewModel : SceneContext
{
    #region Define
    public float loadTimeBuffer = .02f;
    #endregion
    #region Var
    public GameObject SkillBox;
    public GameObject TempBox;
    public GameObject SkillIcons;
    /// <summary>
    /// Local position of the icon container, saved by OnHoldOnSkill; SetPosSkillList restores it
    /// when its y is nonzero and otherwise scrolls to the top.
    /// </summary>
    public Vector2 CurPosSkillIcons;
    public Scrollbar CurScrollBar;
    public ScrollRectThreshold ScrollRect;
    /// <summary>
    /// Picks TempBox's size in SetMainBoxSize and is the only case in which OnHoldOnSkill opens the
    /// detail scene.
    /// </summary>
    public bool isSmallBox = false;
    public Material customMaterial;
    public Material customMaterialForSkilLName;
    public Material[] listNewMaterial;
    /// <summary>
    /// When true, BeforeShow and DoSort build the list through InitListCustom; BeforeHide sets it
    /// back to false, so it must be set again before each showing.
    /// </summary>
    public bool isCustomFilter;
    /// <summary>
    /// Cleared in BeforeLoad and set only when OnSkillStreamLoad finishes; IsReadyShow returns it.
    /// </summary>
    public bool isInit = false;
    #region Item Init

    /// <summary>
    /// Batching for OnSkillStreamLoad: a frame is yielded after every itemBuffer+1 items, but only
    /// for the first numItemPrefab batches. With 1 and 50, the first 100 items are spread over 50
    /// frames and the rest load in one frame.
    /// </summary>
    public int itemBuffer = 1;
    public int numItemPrefab = 50;
    private int stepCountBuffer = 0;
    private int stepCountPrefab = 0;
    private bool isCount = true;
    #endregion

    /// <summary>
    /// SkillBox size captured in BeforeLoad, put back by SetMainBoxSize when the box is not small.
    /// </summary>
    private Vector2 preSize;
    /// <summary>
    /// True from AfterShow until BeforeHide; the blink loops check it so they stop rescheduling
    /// once hidden.
    /// </summary>
    private bool isShow = false;

    //Sorting
    public bool isFavoriteSort = false;
    /// <summary>
    /// Current sort mode, passed to GetListFilter and to each controller's OnChangeViewMode;
    /// BeforeLoad resets it to ATTRIBUTE.
    /// </summary>
    public UserSkillJewelService.SkillJewelSortEnum preSortType;
    /// <summary>
    /// Cap on selectedSkillJewel in OnClickSkillBox; at the cap an already selected icon can still
    /// be clicked to deselect it.
    /// </summary>
    public int limitSelect = 5;

    /// <summary>
    /// When set, clicks go through the selection logic in OnClickSkillBox; otherwise
    /// OnClickActionFromSkillbox receives the raw click. Init clears all three actions.
    /// </summary>
    public Action<SkillJewelIconController> OnClickAction;
    public Action<SkillJewelIconController> OnClickActionFromSkillbox;
    public Action OnSortAction;
    #endregion

    #region Service

    private UserSkillJewelService skillJewelSevice = SF.Get<UserSkillJewelService>();

    #endregion

    #region DataBinding
    public delegate void OnSortCallback(bool isEmpty);
    /// <summary>
    /// Invoked with the new value every time IsEmptySkill is set, which happens at the end of each
    /// list rebuild.
    /// </summary>
    public OnSortCallback onSortCallback;
    /// <summary>
    /// Controllers currently shown, in the order the service returned them.
    /// </summary>
    public ObservableCollection<SkillJewelIconController> skillJewelListMain = new ObservableCollection<SkillJewelIconController>();
    /// <summary>
    /// Controller cache keyed by UserSkillJewel Id. Nothing here removes entries, so each rebuild
    /// reuses the same controller objects and their selection flags.
    /// </summary>
    public Dictionary<string, SkillJewelIconController> listTemp = new Dictionary<string, SkillJewelIconController>();
    /// <summary>
    /// Selection order; the icon at position i is numbered i+1 by RefreshSelectedIndex.
    /// </summary>
    public List<SkillJewelIconController> selectedSkillJewel = new List<SkillJewelIconController>();
    /// <summary>
    /// Icons that OnClickSkillBox ignores; Init and ClearDisableSkillJewel empty it.
    /// </summary>
    public ObservableCollection<SkillJewelIconController> disableSkillJewel = new ObservableCollection<SkillJewelIconController>();
    /// <summary>
    /// Icons taken out by RemoveSkillJewelFilter; emptied on every rebuild and in BeforeShow.
    /// </summary>
    public ObservableCollection<SkillJewelIconController> removeList = new ObservableCollection<SkillJewelIconController>();

    public List<UserSkillJewel> skillJewelList = new List<UserSkillJewel>();
    /// <summary>
    /// Attribute filter passed to the service; a nonempty list also turns on IsBlinkSort after a
    /// rebuild.
    /// </summary>
    public List<AttributeTypeEnum> attFilterList = new List<AttributeTypeEnum>();
    /// <summary>
    /// Jewels whose Ids restrict the list built by InitListCustom.
    /// </summary>
    List<UserSkillJewel> customFilterList = new List<UserSkillJewel>();
    public List<UserSkillJewel> CustomFilterList
    {
        get { return customFilterList; ; }
        set { customFilterList = value; }
    }

    string _titleNone = string.Empty;
    [SerializeField] string _sortText = string.Empty;

    [SerializeField] bool _isActiveMenu = true;
    [SerializeField] bool _isShowIndex = true;
    bool _isBlinkSort;
    bool _isEmptySkill = false;
    [SerializeField] int _curNumSkillJewel = 0;
    [SerializeField] int _maxNumSkillJewel = 0;
    [SerializeField] int _curSelectedSkillJewel = 0;
    [SerializeField] int _maxSelectedSkillJewel = 0;

    public override bool IsReadyShow
    {
        get
        {
            return isInit;
        }
    }

    /// <summary>
    /// True whenever the list differs from the default: sort other than ATTRIBUTE, favorite sort,
    /// or an attribute filter.
    /// </summary>
    public bool IsBlinkSort
    {
        get
        {
            return _isBlinkSort;
        }
        set
        {
            _isBlinkSort = value;
            NotifyProperty("IsBlinkSort", value);
        }
    }
    public string TitleNone
    {
        get
        {
            return _titleNone;
        }
        set
        {
            _titleNone = value;
            NotifyProperty("TitleNone", value);
        }
    }
    #endregion
    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.MONSTER; }
    }

    #region Framework
    /// <summary>
    /// Three arguments: args[1] is a disable predicate applied to the icons shown now and args[2]
    /// is appended to OnClickAction. One argument: args[0] is an init callback run at once with
    /// this box. Any other count does nothing here beyond the base call, and a wrong type throws
    /// InvalidCastException from the cast.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        if (args != null && args.Length == 3)
        {
            AddDisableFilter((System.Func<SkillJewelIconController, bool>)args[1]);
            OnClickAction += (System.Action<SkillJewelIconController>)args[2];
        }
        if (args != null && args.Length == 1)
        {
            System.Action<SkillBoxViewModel> OnInitFinish = (System.Action<SkillBoxViewModel>)args[0];
            Setup(OnInitFinish);
        }
    }
    public void Setup(Action<SkillBoxViewModel> setupAction)
    {
        setupAction.Invoke(this);
    }
    public override List<ContextEnum> HideModules()
    {
        List<ContextEnum> result = base.HideModules();
        return result;
    }
    /// <summary>
    /// Logs each argument as an error, one entry per argument.
    /// </summary>
    public void MessageOK(params object[] args)
    {
        foreach (var item in args)
        {
            Debug.LogError(item);
        }
    }
    #endregion
    protected override void Awake()
    {
        base.Awake();
        // Routes single-jewel and collection updates to the existing controllers.
        RegisterListener<UserSkillJewel>(OnUserSkillChange);
        RegisterListener<UserSkillJewelCollection>(OnUserCollectionChange);
    }

    /// <summary>
    /// Replaces the jewel data on every shown controller with the same Id; cached controllers that
    /// are not in skillJewelListMain keep their old data.
    /// </summary>
    public void OnUserSkillChange(AppData.UserSkillJewel skill)
    {
        foreach (SkillJewelIconController item in skillJewelListMain)
        {
            if (item.UserSkillJewel.Id == skill.Id)
            {
                item.UserSkillJewel = skill;
            }
        }
    }

    /// <summary>
    /// Matches on SkillJewelId, the jewel kind, so every owned copy of that kind loses its new
    /// mark.
    /// </summary>
    public void OnUserCollectionChange(UserSkillJewelCollection userCollection)
    {
        foreach (SkillJewelIconController item in skillJewelListMain)
        {
            if (item.UserSkillJewel.SkillJewelId == userCollection.Id)
            {
                item.IsNew = false;
            }
        }
    }

    /// <summary>
    /// Resets batch counters and sort state to the default, records the box size, then shows the
    /// loading screen before streaming starts.
    /// </summary>
    public override void BeforeLoad()
    {
        base.BeforeLoad();

        stepCountBuffer = 0;
        stepCountPrefab = 0;
        TitleNone = GameDefine.NONE_SKILL_BOX;
        preSize = SkillBox.GetComponent<RectTransform>().sizeDelta;
        preSortType = UserSkillJewelService.SkillJewelSortEnum.ATTRIBUTE;
        SortText = GameDefine.ATTRIBUTE_SORT_TYPE;
        isFavoriteSort = false;
        isInit = false;
        SceneManager.Instance.ShowLoading(true, true);
        StartCoroutine(OnSkillStreamLoad());

    }
    /// <summary>
    /// Fetches the unfiltered list (null filter). Ids already in listTemp are skipped, so they are
    /// neither recreated nor added here; BeforeShow's rebuild adds them back.
    /// </summary>
    IEnumerator OnSkillStreamLoad()
    {
        skillJewelList = skillJewelSevice.GetListFilter(null, preSortType, isFavoriteSort);
        for (int i = 0; i < skillJewelList.Count; i++)
        {
            if (!listTemp.ContainsKey(skillJewelList[i].Id))
            {
                var controller = new SkillJewelIconController(skillJewelList[i]);
                listTemp.Add(controller.UserSkillJewel.Id, controller);
                controller.OnChangeViewMode(preSortType);
                skillJewelListMain.Add(controller);
            }
            stepCountBuffer++;
            if (stepCountBuffer > itemBuffer)
            {
                stepCountBuffer = 0;
                stepCountPrefab++;
                if (stepCountPrefab <= numItemPrefab)
                    yield return new UnityEngine.WaitForEndOfFrame();
            }
        }
        // Runs after every item is added: restores the scroll position, hides loading, then marks
        // the box ready.
        SetPosSkillList();
        SceneManager.Instance.HideLoading();
        isInit = true;
    }

    /// <summary>
    /// Kept so AfterShow and BeforeHide can stop the running loops and reset the latest tweens.
    /// </summary>
    private IEnumerator coroutineNewIcon;
    private IEnumerator coroutineSkillName;

    private LTDescr leanTweenSkillName = null;
    private LTDescr leanTweenNewIcon = null;

    /// <summary>
    /// Fades alpha from 1 to 0 when invert is true and from 0 to 1 otherwise, writing it to the
    /// name material's face and underlay colours and to customMaterial's _Alpha. On completion
    /// OnLoopTween flips invert, so a cycle runs: fade out, fade in at once (delay 0), hold 1.5 s,
    /// fade out again.
    /// </summary>
    void OnBlinkSkillName(bool invert, float time = .25f)
    {
        if (!isShow)
        {
            return;
        }
        var localInvert = invert;
        float valueFrom = localInvert ? 1f : 0f;
        float valueTo = localInvert ? 0f : 1f;
        // Setting false then true notifies "IsBlinkSort" twice, so bound views see a fresh change
        // at the start of every fade-out.
        if (IsBlinkSort && invert)
        {
            IsBlinkSort = false;
            IsBlinkSort = true;
        }
        leanTweenSkillName = LeanTween.value(gameObject, valueFrom, valueTo, time)
                .setOnUpdate((float newVal) =>
                {
                    float faval = System.Convert.ToSingle(newVal);
                    Color faceColor = customMaterialForSkilLName.GetColor("_FaceColor");
                    faceColor.a = faval;
                    customMaterialForSkilLName.SetColor("_FaceColor", faceColor);
                    Color underlayColor = customMaterialForSkilLName.GetColor("_UnderlayColor");
                    underlayColor.a = faval;
                    customMaterialForSkilLName.SetColor("_UnderlayColor", underlayColor);
                    customMaterial.SetFloat("_Alpha", faval);
                });
        leanTweenSkillName.setOnComplete(() =>
        {
            coroutineSkillName = OnLoopTween(localInvert, localInvert ? 0f : 1.5f);
            StartCoroutine(coroutineSkillName);
        });

    }

    /// <summary>
    /// isShow is checked before the wait; a hide during the wait is caught by OnBlinkSkillName's
    /// own check.
    /// </summary>
    IEnumerator OnLoopTween(bool invert, float time)
    {
        if (isShow)
        {
            yield return new WaitForSeconds(time);
            var localInvert = invert;
            localInvert = !localInvert;
            OnBlinkSkillName(localInvert);
        }
    }

    /// <summary>
    /// Starts one tween per material 0.1 s apart, then waits 1.5 s and restarts itself while shown.
    /// Each restart replaces coroutineNewIcon, so the stop calls always target the newest loop.
    /// </summary>
    IEnumerator OnBlinkNewIcon()
    {
        for (int i = 0; i < listNewMaterial.Length; i++)
        {
            OnLeanTween(i);
            yield return new WaitForSeconds(0.1f);
        }
        if (isShow)
        {
            yield return new WaitForSeconds(1.5f);
            coroutineNewIcon = OnBlinkNewIcon();
            StartCoroutine(coroutineNewIcon);
        }
    }

    /// <summary>
    /// Drives _Jump from 0 to 1 over 0.2 s, ping-ponged and repeated twice; leanTweenNewIcon holds
    /// only the most recent of these tweens.
    /// </summary>
    void OnLeanTween(int index)
    {
        if (!isShow)
        {
            return;
        }
        leanTweenNewIcon = LeanTween.value(gameObject, 0, 1, 0.2f).setOnUpdate(
          (float newVal) =>
          {
              float faval = System.Convert.ToSingle(newVal);
              listNewMaterial[index].SetFloat("_Jump", faval);
          }
          );
        leanTweenNewIcon.setLoopPingPong();
        leanTweenNewIcon.setRepeat(2);
    }

    /// <summary>
    /// Refreshes the counters, hides selection numbers and rebuilds the list before the box
    /// appears.
    /// </summary>
    public override void BeforeShow()
    {
        base.BeforeShow();
        removeList.Clear();
        MaxNumSkillJewel = skillJewelSevice.GetMaxUserSkillJewel();
        CurSelectedSkillJewel = selectedSkillJewel.Count;
        MaxSelectedSkillJewel = GameDefine.MAX_NUM_SELLING_BOX;
        IsActiveMenu = true;
        IsShowIndex = false;
        if (isCustomFilter)
        {
            InitListCustom();
            SetPosSkillList();
        }
        else
        {
            RefreshListSkill();
            SetPosSkillList();
        }
    }

    /// <summary>
    /// Old coroutines are stopped first so repeated showings do not stack duplicate blink loops;
    /// the name blink needs its material to be assigned.
    /// </summary>
    public override void AfterShow()
    {
        base.AfterShow();
        if (null != coroutineNewIcon)
        {
            StopCoroutine(coroutineNewIcon);
        }
        if (null != coroutineSkillName)
        {
            StopCoroutine(coroutineSkillName);
        }

        coroutineNewIcon = OnBlinkNewIcon();
        isShow = true;
        if (customMaterialForSkilLName != null)
            OnBlinkSkillName(true);
        StartCoroutine(coroutineNewIcon);
    }

    /// <summary>
    /// Takes the service's filtered and sorted list and keeps only jewels whose Id is in
    /// CustomFilterList, in service order, reusing cached controllers. Favorites are then dropped
    /// from the selection and the remainder renumbered.
    /// </summary>
    void InitListCustom()
    {
        removeList.Clear();
        skillJewelListMain.Clear();
        skillJewelList.Clear();
        skillJewelList = skillJewelSevice.GetListFilter(attFilterList, preSortType, isFavoriteSort);

        List<string> CustomFilterListId = new List<string>();
        foreach (UserSkillJewel skill in CustomFilterList)
        {
            CustomFilterListId.Add(skill.Id);
        }

        for (int i = 0; i < skillJewelList.Count; i++)
        {
            if (CustomFilterListId.Contains(skillJewelList[i].Id))
            {

                SkillJewelIconController controller;
                if (!listTemp.TryGetValue(skillJewelList[i].Id, out controller))
                {
                    controller = new SkillJewelIconController(skillJewelList[i]);
                    listTemp.Add(controller.UserSkillJewel.Id, controller);
                }
                controller.OnChangeViewMode(preSortType);
                skillJewelListMain.Add(controller);
            }
        }
        // Walks backwards so RemoveAt does not skip the element that shifts into the removed slot.
        for (int i = selectedSkillJewel.Count - 1; i >= 0; i--)
        {
            if (selectedSkillJewel[i].UserSkillJewel.IsFavorite)
            {
                selectedSkillJewel[i].IsShowIndex = false;
                selectedSkillJewel.RemoveAt(i);
            }
        }
        RefreshSelectedIndex();
        CurNumSkillJewel = skillJewelListMain.Count;
        IsEmptySkill = CurNumSkillJewel <= 0;
        if (preSortType != UserSkillJewelService.SkillJewelSortEnum.ATTRIBUTE || isFavoriteSort || attFilterList.Count > 0)
        {
            IsBlinkSort = true;
            TitleNone = GameDefine.SORT_NONE_SKILL_BOX;
        }
        else
        {
            IsBlinkSort = false;
            TitleNone = GameDefine.NONE_SKILL_BOX;
        }
    }

    /// <summary>
    /// Numbers the selection by order, starting at 1: three selected icons get 1, 2 and 3.
    /// </summary>
    public void RefreshSelectedIndex()
    {
        for (int i = 0; i < selectedSkillJewel.Count; i++)
        {
            selectedSkillJewel[i].IsSelected = true;
            selectedSkillJewel[i].IsShowIndex = true;
            selectedSkillJewel[i].Index = i + 1;
        }
    }
    /// <summary>
    /// Stops both coroutine loops, resets the last tweens and stops the shared icon effect, so
    /// nothing keeps animating while hidden.
    /// </summary>
    public override void BeforeHide()
    {
        base.BeforeHide();
        isCustomFilter = false;
        isShow = false;
        if (null != coroutineNewIcon)
        {
            StopCoroutine(coroutineNewIcon);
        }
        if (null != coroutineSkillName)
        {
            StopCoroutine(coroutineSkillName);
        }

        if (leanTweenSkillName != null)
        {
            leanTweenSkillName.reset();
        }
        if (leanTweenNewIcon != null)
        {
            leanTweenNewIcon.reset();
        }

        TweenMaterialManager.Instance.StopTweenByName(GameDefine.SKILL_ICON_EFFECT);
    }

    /// <summary>
    /// Sets the position skill list.
    /// </summary>
    public void SetPosSkillList()
    {
        // A y of 0 is treated as no saved position.
        if (CurPosSkillIcons.y != 0)
        {
            SkillIcons.transform.localPosition = CurPosSkillIcons;
        }
        else
        {
            ScrollRect.verticalNormalizedPosition = 1;
        }

    }
    /// <summary>
    /// Inits for merge panel && sell skill jewel panel (make sure size remains).
    /// </summary>
    public void Init()
    {
        // Restores the box size for the current isSmallBox, clears flags on disabled icons and
        // drops every click and sort callback.
        SetMainBoxSize();

        IsShowIndex = false;
        foreach (SkillJewelIconController item in disableSkillJewel)
        {
            item.IsDisable = false;
            item.IsSelected = false;
        }
        disableSkillJewel.Clear();
        OnClickAction = null;
        OnClickActionFromSkillbox = null;
        OnSortAction = null;
        SkillBox.SetActive(true);
    }

    public void Init(List<UserSkillJewel> skillJewelList, List<UserSkillJewel> selectedList, List<UserSkillJewel> disableList, int limitSelect)
    {

    }

    /// <summary>
    /// Adds the current matches as one batch, then sets IsDisable on every entry in
    /// disableSkillJewel, earlier ones included.
    /// </summary>
    public void AddDisableFilter(Func<SkillJewelIconController, bool> func)
    {
        disableSkillJewel.Add(skillJewelListMain.Where(func).ToList());
        foreach (var item in disableSkillJewel)
        {
            item.IsDisable = true;
        }
    }

    public void AddDisableFilterIcon(SkillJewelIconController skillIcon)
    {
        skillIcon.IsDisable = true;
        disableSkillJewel.Add(skillIcon);
    }

    /// <summary>
    /// Appends the current matches to removeList and removes every removeList entry from the shown
    /// list. Entries stay in listTemp, and the next rebuild brings them back.
    /// </summary>
    public void RemoveSkillJewelFilter(Func<SkillJewelIconController, bool> func)
    {
        removeList.Add(skillJewelListMain.Where(func).ToList());
        foreach (var item in removeList)
        {
            skillJewelListMain.Remove(item);
        }
        CurNumSkillJewel = skillJewelListMain.Count;
    }

    public void AddDisableCurrentSkillJewel(SkillJewelIconController userSkillJewel)
    {
        disableSkillJewel.Add(userSkillJewel);
        userSkillJewel.IsDisable = true;
    }

    /// <summary>
    /// With limitSelect 5 and five selected, clicking a sixth icon does nothing, while clicking a
    /// selected one deselects it. On deselect with numbering shown, higher indices shift down by
    /// one: 1, 2, 3 with 2 removed become 1, 2.
    /// </summary>
    public void OnClickSkillBox(SkillJewelIconController userSkillJewelIcon)
    {
        if (OnClickAction != null)
        {
            if (!disableSkillJewel.Contains(userSkillJewelIcon))
            {
                if (selectedSkillJewel.Count < limitSelect || userSkillJewelIcon.IsSelected)
                {
                    if (!selectedSkillJewel.Contains(userSkillJewelIcon))
                    {
                        if (IsShowIndex)
                        {
                            userSkillJewelIcon.Select(selectedSkillJewel.Count);
                        }
                        userSkillJewelIcon.IsSelected = true;
                        selectedSkillJewel.Add(userSkillJewelIcon);
                    }
                    else
                    {
                        /////Deselect Idx
                        if (IsShowIndex)
                        {
                            int drag = userSkillJewelIcon.Index;
                            userSkillJewelIcon.DeSelect();
                            foreach (SkillJewelIconController item in selectedSkillJewel)
                            {
                                if (item.Index > drag)
                                    item.Index--;
                            }
                        }
                        userSkillJewelIcon.IsSelected = false;
                        selectedSkillJewel.Remove(userSkillJewelIcon);
                    }
                    // Runs after selectedSkillJewel is updated, so the handler sees the new
                    // selection.
                    OnClickAction(userSkillJewelIcon);
                    CurSelectedSkillJewel = selectedSkillJewel.Count;
                }
            }
        }
        else if (OnClickActionFromSkillbox != null)
        {
            OnClickActionFromSkillbox(userSkillJewelIcon);
        }

    }

    /// <summary>
    /// Saves the scroll position before leaving so SetPosSkillList can restore it on return.
    /// </summary>
    public void OnHoldOnSkill(SkillJewelIconController userSkillJewelIcon)
    {
        if (isSmallBox)
        {
            CurPosSkillIcons = SkillIcons.transform.localPosition;
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SKILL_JEWEL_DETAIL, userSkillJewelIcon.UserSkillJewel);
        }
    }
    public void BackToMainMenu()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MONSTER_MENU);
    }

    /// <summary>
    /// Gets the selected skill jewel.
    /// </summary>
    /// <returns>The selected skill jewel.</returns>
    public List<UserSkillJewel> GetSelectedSkillJewel()
    {
        // Returned in selection order.
        List<UserSkillJewel> list = new List<UserSkillJewel>();
        foreach (SkillJewelIconController item in selectedSkillJewel)
        {
            list.Add(item.UserSkillJewel);
        }
        return list;
    }

    public void ClearSelectedSkillJewel()
    {
        // Collects the shown controllers whose Id matches a selected one and clears flags on those
        // only, then empties the selection.
        List<SkillJewelIconController> temp = new List<SkillJewelIconController>();
        for (int i = 0; i < selectedSkillJewel.Count; i++)
        {
            for (int j = 0; j < skillJewelListMain.Count; j++)
            {
                if (skillJewelListMain[j].UserSkillJewel.Id == selectedSkillJewel[i].UserSkillJewel.Id)
                {
                    temp.Add(skillJewelListMain[j]);
                }
            }
        }
        selectedSkillJewel.Clear();
        selectedSkillJewel.AddRange(temp);
        foreach (SkillJewelIconController item in selectedSkillJewel)
        {
            item.IsSelected = false;
            item.IsShowIndex = false;
        }
        CurSelectedSkillJewel = 0;
        selectedSkillJewel.Clear();
    }

    /// <summary>
    /// Clears selection and index flags on disabled icons and empties the list; IsDisable is not
    /// changed here, unlike in Init.
    /// </summary>
    public void ClearDisableSkillJewel()
    {
        foreach (SkillJewelIconController item in disableSkillJewel)
        {
            item.IsSelected = false;
            item.IsShowIndex = false;
        }
        disableSkillJewel.Clear();
    }

    public void SetMainBoxSize()
    {
        if (!isSmallBox)
        {
            SkillBox.GetComponent<RectTransform>().sizeDelta = preSize;
        }
        else
        {
            SkillBox.GetComponent<RectTransform>().sizeDelta = TempBox.GetComponent<RectTransform>().sizeDelta;
        }
    }

    public override void OnReloadHide(params object[] args)
    {
        // Arguments are forwarded unchanged to DoSort.
        DoSort(args);
    }

    public override void OnReloadShow(params object[] args)
    {
    }

    public void OnAddItem(GameObject obj)
    {
        // Throws InvalidCastException if the bound data is not a UserSkillJewel.
        var iconSkill = obj.GetComponent<ModuleSkillJewelItem>();
        UserSkillJewel item = (UserSkillJewel)obj.GetComponent<Foundation.Databinding.View.BindingContext>().DataInstance;
        iconSkill.InitItem(item);
    }

    public void DoSort(params object[] args)
    {
        if (args != null && args.Length > 0)
        {
            // Acts only when the first argument prints as "True", such as a boolean true. The
            // selection is cleared before the rebuild, then the position is restored and
            // OnSortAction runs.
            if(args[0].ToString() == "True")
            {
                ClearSelectedSkillJewel();
                if (!isCustomFilter)
                {
                    RefreshListSkill();
                }
                else
                {
                    InitListCustom();
                }
                SetPosSkillList();
                if (OnSortAction != null)
                {
                    OnSortAction();
                }
            }            
        }
    }

    public void OnSortClick()
    {
        // Opens the sort dialog with OnConfirmSort as its callback, which hands the dialog's
        // arguments to Reload.
        var context = DialogContext.CreateCallBacks(
        new BaseContext.Callback(OnConfirmSort)
        );
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SORT_SKILL, context);
    }

    public void OnConfirmSort(params object[] args)
    {
        Reload(args);
    }

    /// <summary>
    /// Same rebuild as InitListCustom without the CustomFilterList restriction: all jewels matching
    /// the attribute filter in service order, favorites dropped from the selection, and the blink
    /// state and counts updated.
    /// </summary>
    public void RefreshListSkill()
    {
        removeList.Clear();
        skillJewelListMain.Clear();
        skillJewelList.Clear();

        skillJewelList = skillJewelSevice.GetListFilter(attFilterList, preSortType, isFavoriteSort);
        for (int i = 0; i < skillJewelList.Count; i++)
        {
            SkillJewelIconController controller;
            if (!listTemp.TryGetValue(skillJewelList[i].Id, out controller))
            {
                controller = new SkillJewelIconController(skillJewelList[i]);
                listTemp.Add(controller.UserSkillJewel.Id, controller);
            }
            controller.OnChangeViewMode(preSortType);
            skillJewelListMain.Add(controller);
        }
        for (int i = selectedSkillJewel.Count - 1; i >= 0; i--)
        {
            if (selectedSkillJewel[i].UserSkillJewel.IsFavorite)
            {
                selectedSkillJewel[i].IsShowIndex = false;
                selectedSkillJewel.RemoveAt(i);
            }
        }
        RefreshSelectedIndex();
        if (preSortType != UserSkillJewelService.SkillJewelSortEnum.ATTRIBUTE || isFavoriteSort || attFilterList.Count > 0)
        {
            IsBlinkSort = true;
            TitleNone = GameDefine.SORT_NONE_SKILL_BOX;
        }
        else
        {
            IsBlinkSort = false;
            TitleNone = GameDefine.NONE_SKILL_BOX;
        }
        CurNumSkillJewel = skillJewelListMain.Count;
        IsEmptySkill = CurNumSkillJewel <= 0;
    }

    void Update()
    {
    }
    #region implemented abstract members of SceneContext

    public override void PassLinkScene(ContextEnum sceneName, object obj)
    {

    }
    #endregion

    /// <summary>
    /// Plain wrapper with no notification, unlike the other properties.
    /// </summary>
    public bool IsCount
    {
        get
        {
            return isCount;
        }

        set
        {
            isCount = value;
        }
    }
    public string SortText
    {
        get
        {
            return _sortText;
        }
        set
        {
            _sortText = value;
            NotifyProperty("SortText", value);
        }
    }

    public bool IsActiveMenu
    {
        get
        {
            return _isActiveMenu;
        }

        set
        {
            _isActiveMenu = value;
            NotifyProperty("IsActiveMenu", value);
        }
    }

    public bool IsEmptySkill
    {
        get
        {
            return _isEmptySkill;
        }

        // onSortCallback runs before NotifyProperty and on every set, even when the value is
        // unchanged.
        set
        {
            _isEmptySkill = value;
            if (onSortCallback != null)
            {
                onSortCallback(value);
            }
            NotifyProperty("IsEmptySkill", value);
        }
    }

    public int CurNumSkillJewel
    {
        get
        {
            return _curNumSkillJewel;
        }

        set
        {
            _curNumSkillJewel = value;
            NotifyProperty("CurNumSkillJewel", value);
        }
    }

    public int MaxNumSkillJewel
    {
        get
        {
            return _maxNumSkillJewel;
        }

        set
        {
            _maxNumSkillJewel = value;
            NotifyProperty("MaxNumSkillJewel", value);
        }
    }

    public int CurSelectedSkillJewel
    {
        get
        {
            return _curSelectedSkillJewel;
        }

        set
        {
            _curSelectedSkillJewel = value;
            NotifyProperty("CurSelectedSkillJewel", value);
        }
    }

    public int MaxSelectedSkillJewel
    {
        get
        {
            return _maxSelectedSkillJewel;
        }

        set
        {
            _maxSelectedSkillJewel = value;
            NotifyProperty("MaxSelecedSkillJewel", value);
        }
    }
    public bool IsShowIndex
    {
        get
        {
            return _isShowIndex;
        }

        set
        {
            _isShowIndex = value;
            NotifyProperty("IsShowIndex", value);
        }
    }
}
