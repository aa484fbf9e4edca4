/*
 * Backs the sort dialog of the skill jewel box, covering only the sort type, the favourite flag
 * and the element filter. PassParams copies the box's state into local fields, and the click
 * handlers edit those, with CheckResetBtnState refreshing IsBlockReset after each. OnConfirmSort
 * writes the fields back and reports through DialogCallBack(0, isChange) whether anything
 * differed. IsActive false marks the chosen sort and element buttons, and listFilter[0] switches
 * between all elements and a picked subset.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class DialogSortSkillViewModel : DialogContext
{
	public SkillBoxViewModel mainController;

    /// <summary>
    /// Working sort type. CheckResetBtnState treats ATTRIBUTE as the default.
    /// </summary>
    UserSkillJewelService.SkillJewelSortEnum SortType;

    public SortSkillTypeController curSortType,defaultSortType;

    public GameObject listElementHolder;

    string SortText;

    [SerializeField]
    private bool _isFavoriteSort;

    [SerializeField]
    private bool _isBlockReset;

    /// <summary>
    /// Filled in BeforeLoad in hierarchy order; index 0 is the element mode switch and must exist
    /// before the handlers run.
    /// </summary>
    public List<FilterElementController> listFilter = new List<FilterElementController>();
    public List<AttributeTypeEnum> listAttType = new List<AttributeTypeEnum>();

    public bool IsFavoriteSort
    {
        get
        {
            return _isFavoriteSort;
        }
        set
        {
            _isFavoriteSort = value;
            NotifyProperty("IsFavoriteSort", value);
        }
    }

    public bool IsBlockReset
    {
        get
        {
            return _isBlockReset;
        }
        set
        {
            _isBlockReset = value;
            NotifyProperty("IsBlockReset", value);
        }
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();

        listFilter.Clear();
        IsBlockReset = true;
        foreach (FilterElementController filter in listElementHolder.GetComponentsInChildren<FilterElementController>())
        {
            listFilter.Add(filter);
        }
        // Placeholder label, replaced by the box's own SortText in PassParams.
        SortText = GameDefine.ATTRIBUTE_SORT_TYPE;
        
    }

    /// <summary>
    /// Loads sort text, sort type, favourites and the element filter from the skill box.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        mainController = (SkillBoxViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_SKILL_JEWEL_BOX);
        SortText = mainController.SortText;
        SortType = mainController.preSortType;
        this.IsFavoriteSort = mainController.isFavoriteSort;
        listAttType.Clear();
        // AddRange copies the entries, so later edits to listAttType do not alter the box's list
        // before confirm.
        listAttType.AddRange(mainController.attFilterList);
        this.IsAllOrElement();

    }

    /// <summary>
    /// Reset is blocked only with favourites off, ATTRIBUTE sort and element mode off. Picking one
    /// element, for example, unblocks it.
    /// </summary>
    void CheckResetBtnState()
    {
        if (IsFavoriteSort == true ||
           SortType != UserSkillJewelService.SkillJewelSortEnum.ATTRIBUTE ||
           listFilter[0].IsActive == true)
        {
            this.IsBlockReset = false;
        }
        else
        {
            this.IsBlockReset = true;
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        curSortType.IsActive = false;
        CheckResetBtnState();
    }

    public void OnThisItemClick(GameObject control)
    {

        // The previous button is unmarked before reassignment, so only one sort button appears
        // chosen.
        curSortType.IsActive = true;
        curSortType = control.GetComponent<SortSkillTypeController>();
        curSortType.IsActive = false;
        SortType = curSortType.SortType;
        SortText = control.GetComponentInChildren<TMPro.TextMeshProUGUI>().text;

        CheckResetBtnState();
    }

    public void OnConfirmSort()
    {
        bool isChange = false;
        // Only two scalar values are compared, because this dialog has no class or status filters.
        if (SortType != mainController.preSortType || IsFavoriteSort != mainController.isFavoriteSort)
        {
            isChange = true;
        }

        if (!isChange)
        {
            // Set comparison by count and containment; {Fire} against {Fire} is unchanged, while
            // {Fire} against {Water} is a change.
            if (mainController.attFilterList.Count == listAttType.Count)
            {
                foreach (var atype in listAttType)
                {
                    if (!mainController.attFilterList.Contains(atype))
                    {
                        isChange = true;
                        break;
                    }
                }
            }
            else isChange = true;
        }

        if (isChange)
        {
            mainController.attFilterList.Clear();
            foreach (var atype in listAttType)
            {
                mainController.attFilterList.Add(atype);
            }
            mainController.preSortType = SortType;
            // Unlike the monster dialogs, the label is written on every confirmed change, even
            // when only favourites or elements differ.
            mainController.SortText = SortText;
            mainController.isFavoriteSort = IsFavoriteSort;
        }

        DialogCallBack(0, isChange);
    }

    public void CheckFavoriteFilter()
    {
        IsFavoriteSort = !IsFavoriteSort;

        CheckResetBtnState();
    }

    public void IsAllOrElement()
    {
    }

    public void OnCheckAllElement()
    {
        // Flips the element mode switch and marks the other element buttons unpicked. Switching it
        // off also clears the picked elements.
        listFilter[0].IsActive = !listFilter[0].IsActive;
        for (int i = 1; i < listFilter.Count; i++)
        {
            listFilter[i].IsActive = true;
        }

        if (!listFilter[0].IsActive)
        {
            listAttType.Clear();
        }

        CheckResetBtnState();
    }

    public void OnThisElementClick(GameObject control)
    {
        FilterElementController filterControl = control.GetComponent<FilterElementController>();
        // Any element click enters picked-subset mode. The clicked button is then picked if
        // IsActive was true and unpicked otherwise.
        listFilter[0].IsActive = true;
        if (filterControl.IsActive)
        {
            filterControl.IsActive = false;
            listAttType.Add(filterControl.AttType);
        }
        else
        {
            filterControl.IsActive = true;
            listAttType.Remove(filterControl.AttType);
        }

        CheckResetBtnState();
    }

    public void OnResetClick()
    {
        // Switches element mode off only when it is on, because OnCheckAllElement toggles rather
        // than sets it.
        if (listFilter[0].IsActive == true) OnCheckAllElement();

        curSortType.IsActive = true;
        defaultSortType.IsActive = false;
        curSortType = defaultSortType;
        SortType = defaultSortType.SortType;
        SortText = defaultSortType.GetComponentInChildren<TMPro.TextMeshProUGUI>().text;
        IsFavoriteSort = false;

        // Ends with IsBlockReset true only when defaultSortType's SortType is ATTRIBUTE.
        CheckResetBtnState();
    }

}
