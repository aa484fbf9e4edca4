/*
 * Drives the sort-and-filter dialog for the monster box screen, keeping a private copy of its sort
 * type, favourite flag and element, class and status filters. PassParams fills that copy, the
 * handlers change it, and OnConfirmSort pushes it back when it differs. OnConfirmSort then picks a
 * callback code depending on whether an AwakeViewModel is showing. The class and status sub-tabs
 * hide DialogMain while open, and their confirm handlers revert to all-mode when nothing or
 * everything is picked. CheckResetBtnState runs after every change and treats ATTRIBUTE as the
 * default sort.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Foundation.Databinding;
using Foundation.Databinding.View;

public class DialogSortMonsterViewModel : DialogContext
{
	public MonsterBoxViewModel mainController;

    /// <summary>
    /// Working sort type, compared with ATTRIBUTE by CheckResetBtnState and copied to the box's
    /// preSortType on confirm.
    /// </summary>
    MonsterService.UserMonsterSortEnum SortType;

    /// <summary>
    /// curSortType is the button marked chosen by IsActive false, and defaultSortType is where
    /// OnResetClick returns.
    /// </summary>
    public SortTypeController curSortType, defaultSortType;

    /// <summary>
    /// The first active element button found here becomes listFilter[0], the switch between all
    /// elements and a picked subset.
    /// </summary>
    public GameObject listElementHolder;

    public GameObject listClassHolder;

    public GameObject listStatusHolder;

    /// <summary>
    /// Hidden while either sub-tab is open and reactivated by BeforeShow and the two confirm
    /// handlers.
    /// </summary>
    public GameObject DialogMain;
    [SerializeField]
    private CanvasGroup classCanvasGroup;

    /// <summary>
    /// Text of the chosen sort button's label. It is copied to the box only when the confirmed sort
    /// type changes.
    /// </summary>
    string SortText;

    [SerializeField]
    private bool _isFavoriteSort;

    [SerializeField]
    private bool _isBlockReset;

    /// <summary>
    /// Must hold at least one entry before CheckResetBtnState or the element handlers run, since
    /// all of them read index 0.
    /// </summary>
    public List<FilterElementController> listFilter = new List<FilterElementController>();
    /// <summary>
    /// Picked elements, one per element button switched from IsActive true to false.
    /// </summary>
    public List<AttributeTypeEnum> listAttType = new List<AttributeTypeEnum>();
    /// <summary>
    /// Picked statuses; for status buttons IsActive true means picked.
    /// </summary>
    public List<StatusTypeEnum> listStatusType = new List<StatusTypeEnum>();

    private UserMonsterService userMonsterService = SF.Get<UserMonsterService>();
    /// <summary>
    /// Its count is compared with listStatusType in OnConfirmStatus to detect that every status is
    /// picked.
    /// </summary>
    private List<FilterStatusController> listObjStatus = new List<FilterStatusController>();
    /// <summary>
    /// Filled by the first class-tab opening after each load. Its count is the all-picked threshold
    /// for classes.
    /// </summary>
    private List<FilterClassTypeController> listObjClass = new List<FilterClassTypeController>();

    private List<AppData.MasterMonsterClass> classButtonList = new List<AppData.MasterMonsterClass>();
    /// <summary>
    /// Class Ids picked in the dialog, taken from FilterClassTypeController.ClassType.
    /// </summary>
    public List<string> classFilterList = new List<string>();

    private bool _isFilterAllClass = true;
    private bool _isFilterAllStatus = true;
    private bool _isShowClassTab = true;
    private bool _isShowStatusTab = true;
    /// <summary>
    /// Guards the one-time class-button scan per BeforeLoad.
    /// </summary>
    private bool isInitClass = false;

    public List<AppData.MasterMonsterClass> ClassButtonList
    {
        get
        {
            return this.classButtonList;
        }
        set
        {
            this.classButtonList = value;
            this.NotifyProperty("ClassButtonList", this.classButtonList);
        }
    }

    /// <summary>
    /// Each flag setter below stores the value and raises NotifyProperty with the property name, so
    /// bound views only update when the property itself is assigned.
    /// </summary>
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

    public bool IsFilterAllClass
    {
        get
        {
            return _isFilterAllClass;
        }
        set
        {
            _isFilterAllClass = value;
            NotifyProperty("IsFilterAllClass", value);
        }
    }

    public bool IsFilterAllStatus
    {
        get
        {
            return _isFilterAllStatus;
        }
        set
        {
            _isFilterAllStatus = value;
            NotifyProperty("IsFilterAllStatus", value);
        }
    }

    public bool IsShowClassTab
    {
        get
        {
            return _isShowClassTab;
        }
        set
        {
            _isShowClassTab = value;
            NotifyProperty("IsShowClassTab", value);
        }
    }

    public bool IsShowStatusTab
    {
        get
        {
            return _isShowStatusTab;
        }
        set
        {
            _isShowStatusTab = value;
            NotifyProperty("IsShowStatusTab", value);
        }
    }

    /// <summary>
    /// True only while every setting equals its default, as judged by CheckResetBtnState.
    /// </summary>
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

    /// <summary>
    /// Collects the element and status buttons. listFilter and listObjStatus are both rebuilt
    /// here.
    /// </summary>
    public override void BeforeLoad()
    {
        base.BeforeLoad();
        IsShowClassTab = false;
        IsShowStatusTab = false;
        // Reset so the next opening of the class tab rescans its buttons.
        isInitClass = false;
        // Default label, kept unless a sort button is clicked or reset applies defaultSortType's
        // label.
        SortText = GameDefine.ATTRIBUTE_SORT_TYPE;

        ClassButtonList = userMonsterService.GetMonsterClassList();
        // Provisional value until BeforeShow checks the state copied by PassParams.
        IsBlockReset = true;

        listFilter.Clear();
        // Hierarchy order from GetComponentsInChildren, which skips inactive objects, decides
        // which element button sits at index 0.
        foreach (FilterElementController filter in listElementHolder.GetComponentsInChildren<FilterElementController>())
        {
            listFilter.Add(filter);
        }

        listObjStatus.Clear();
        foreach (FilterStatusController filter in listStatusHolder.GetComponentsInChildren<FilterStatusController>())
        {
            listObjStatus.Add(filter);
        }
    }
    
    /// <summary>
    /// Copies the box screen's state item by item, listAttType included.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // The box must be registered with SceneManager under SCENE_MONSTER_BOX, because every
        // later read and write goes through mainController.
        mainController = (MonsterBoxViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_MONSTER_BOX);
        IsFilterAllClass = mainController.IsFilterAllClass;
        IsFilterAllStatus = mainController.IsFilterAllStatus;
        SortType = mainController.preSortType;
        this.IsFavoriteSort = mainController.isFavoriteSort;

        listStatusType.Clear();
        // Cleared here and refilled from the box's class list at the end of this method.
        classFilterList.Clear();
        foreach (StatusTypeEnum stt in mainController.StatusFilterList)
        {
            listStatusType.Add(stt);
        }
        listAttType.Clear();
        foreach (var atype in mainController.attFilterList)
        {
            listAttType.Add(atype);
        }
        foreach(var cls in mainController.classFilterList)
        {
            classFilterList.Add(cls);
        }
    }

    /// <summary>
    /// Reset stays blocked only with all classes, all statuses, favourites off, ATTRIBUTE sort and
    /// element mode off. Changing the sort to any other type, for example, unblocks it.
    /// </summary>
    void CheckResetBtnState()
    {
        if (this.IsFilterAllClass == false ||
            this.IsFilterAllStatus == false ||
            IsFavoriteSort != false ||
            SortType != MonsterService.UserMonsterSortEnum.ATTRIBUTE ||
            listFilter[0].IsActive != false)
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
        // IsActive false is the chosen look for sort buttons.
        curSortType.IsActive = false;

        // Reactivated in case the dialog was last closed with a sub-tab open.
        DialogMain.SetActive(true);

        CheckResetBtnState();
    }

    public void OnThisItemClick(GameObject control)
    {
        
        // The previous button must be unmarked before curSortType is reassigned; otherwise it
        // would keep showing as chosen.
        curSortType.IsActive = true;
        curSortType = control.GetComponent<SortTypeController>();
        curSortType.IsActive = false;
        SortType = curSortType.SortType;
        // The first TextMeshProUGUI under the clicked button supplies the label sent to the box.
        SortText = control.GetComponentInChildren<TMPro.TextMeshProUGUI>().text;

         CheckResetBtnState();
    }

    public void OnConfirmSort()
    {
        bool isChange = false;
        // A difference in any of these four values marks a change without looking at the lists.
        if (SortType != mainController.preSortType 
            || IsFavoriteSort != mainController.isFavoriteSort
            || IsFilterAllClass != mainController.IsFilterAllClass
            || IsFilterAllStatus != mainController.IsFilterAllStatus)
        {
            isChange = true;
        }

        if (!isChange)
        {
            // Set comparison by count plus containment, ignoring order. For example, {Water, Fire}
            // against {Fire, Water} counts as unchanged.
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

            // The box's class list is compared only while it filters by class, and the same holds
            // for statuses below.
            if(!mainController.IsFilterAllClass)
            {
                if (mainController.classFilterList.Count == classFilterList.Count)
                {
                    foreach (var atype in classFilterList)
                    {
                        if (!mainController.classFilterList.Contains(atype))
                        {
                            isChange = true;
                            break;
                        }
                    }
                }
                else isChange = true;
            }

            if(!mainController.IsFilterAllStatus)
            {
                if (mainController.StatusFilterList.Count == listStatusType.Count)
                {
                    foreach (var atype in listStatusType)
                    {
                        if (!mainController.StatusFilterList.Contains(atype))
                        {
                            isChange = true;
                            break;
                        }
                    }
                }
                else isChange = true;
            }          
        }

        if(isChange)
        {
            // The element list is rewritten whenever anything changed.
            mainController.attFilterList.Clear();
            foreach (var atype in listAttType)
            {
                mainController.attFilterList.Add(atype);
            }
            // Checked before preSortType is overwritten, so the label moves only with a real sort
            // change.
            if (SortType != mainController.preSortType)
            {
                mainController.SortText = SortText;
            }
            mainController.preSortType = SortType;

            mainController.isFavoriteSort = IsFavoriteSort;

            // In all-class mode the box keeps its earlier class list, and only IsFilterAllClass is
            // updated.
            if(!IsFilterAllClass)
            {
                mainController.classFilterList.Clear();

                foreach (var atype in classFilterList)
                {
                    mainController.classFilterList.Add(atype);
                }
            }

            if(!IsFilterAllStatus)
            {
                mainController.StatusFilterList.Clear();

                foreach (var stt in listStatusType)
                {
                    mainController.StatusFilterList.Add(stt);
                }
            }

            mainController.IsFilterAllClass = IsFilterAllClass;
            mainController.IsFilterAllStatus = IsFilterAllStatus;
        }
        // With no change and an AwakeViewModel in SHOW status, the dialog closes with code 1.
        // Every other case closes with code 0 and passes isChange, which is how this dialog
        // reports a change instead of setting a doSort field.
        if ( !isChange && this.AwakeViewModel != null && this.AwakeViewModel.Status == BaseContext.ContextStatus.SHOW ) {
            DialogCallBack(1);
        }
        else DialogCallBack(0, isChange);
    }

    public void CheckFavoriteFilter()
    {
        IsFavoriteSort = !IsFavoriteSort;
        CheckResetBtnState();
    }

    /// <summary>
    /// Flips the element mode switch and marks the other element buttons unpicked. If the switch is
    /// now off, the picked elements are cleared.
    /// </summary>
    public void OnCheckAllElement()
    {
        listFilter[0].IsActive = !listFilter[0].IsActive;
        for (int i = 1; i < listFilter.Count; i++)
        {
            listFilter[i].IsActive = true;
        }

        if(!listFilter[0].IsActive)
        {
            listAttType.Clear();
        }
        CheckResetBtnState();
    }

    public void OnThisElementClick(GameObject control)
    {
        FilterElementController filterControl = control.GetComponent<FilterElementController>();
        // Clicking any single element turns element mode on.
        listFilter[0].IsActive = true;
        // IsActive true means the element is not yet picked, so the click picks it and adds its
        // type; otherwise it is unpicked and removed.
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

    /// <summary>
    /// Status buttons count as picked while IsActive is true, the reverse of element and class
    /// buttons.
    /// </summary>
    public void OnThisStatusClick(FilterStatusController control)
    {
        if(control.IsActive)
        {
            listStatusType.Remove(control.SttType);
            control.IsActive = false;
        }
        else
        {
            control.IsActive = true;
            listStatusType.Add(control.SttType);
        }

        CheckResetBtnState();
    }

    public void OnToggleFilterAllStatus(bool isAll)
    {
        IsFilterAllStatus = isAll;
        // The status tab is shown only for the filtered mode, and the main panel is hidden behind
        // it.
        IsShowStatusTab =  !isAll;
        if(IsShowStatusTab)
        {
            DialogMain.SetActive(false);
        }

        CheckResetBtnState();
    }

    public void OnConfirmStatus()
    {
        DialogMain.SetActive(true);
        IsShowStatusTab = false;

        // No picks or every status picked means all-status mode; for example, 4 of 4 sets it true.
        // A partial pick leaves the flag false from the toggle.
        if (listStatusType.Count <= 0 || listStatusType.Count == listObjStatus.Count)
        {
            IsFilterAllStatus = true;
        }

        CheckResetBtnState();
    }

    /// <summary>
    /// Marks every scanned status button picked and rebuilds the list from them.
    /// </summary>
    public void OnSelectAllStatus()
    {
        listStatusType.Clear();
        foreach (FilterStatusController filterControl in listObjStatus)
        {
            filterControl.IsActive = true;
            listStatusType.Add(filterControl.SttType);
        }
        CheckResetBtnState();
    }

    /// <summary>
    /// Unpicks every status button by setting IsActive false.
    /// </summary>
    public void OnClearAllStatus()
    {
        listStatusType.Clear();
        foreach(FilterStatusController filterControl in listObjStatus)
        {
            filterControl.IsActive = false;
        }

        CheckResetBtnState();
    }

    /// <summary>
    /// Entering all-class mode clears class picks. Leaving it opens the class tab over a hidden
    /// main panel and starts the one-time button scan.
    /// </summary>
    public void OnToggleFilterAllClass(bool isAll)
    {
        IsFilterAllClass = isAll;
        IsShowClassTab = !isAll;

        if (isAll)
        {
            OnClearClass();
        }

        if (IsShowClassTab)
        {
            if (!isInitClass)
            {
                isInitClass = true;
                // Only the first opening per load triggers the scan.
                StartCoroutine(OnInitClassFilter());
            }

            DialogMain.SetActive(false);
        }

        CheckResetBtnState();
    }

    /// <summary>
    /// IsActive false means picked for class buttons, and their ClassType is what is collected.
    /// </summary>
    public void OnClassClick(GameObject control)
    {
        FilterClassTypeController filterControl = control.GetComponent<FilterClassTypeController>();
        if (filterControl.IsActive)
        {
            filterControl.IsActive = false;
            classFilterList.Add(filterControl.ClassType);
        }
        else
        {
            filterControl.IsActive = true;
            classFilterList.Remove(filterControl.ClassType);
        }

        CheckResetBtnState();
    }

    public void OnConfirmClass()
    {
        DialogMain.SetActive(true);
        IsShowClassTab = false;

        // Any other pick count selects filtered mode. For example, 3 of 10 classes sets
        // IsFilterAllClass false.
        if (classFilterList.Count <= 0 || classFilterList.Count == listObjClass.Count)
        {
            IsFilterAllClass = true;
        }
        else
        {
            IsFilterAllClass = false;
        }

        CheckResetBtnState();
    }

    /// <summary>
    /// Picks every class in listObjClass; an empty listObjClass leaves nothing picked.
    /// </summary>
    public void OnSelectAllClass()
    {
        classFilterList.Clear();
        foreach (FilterClassTypeController filterControl in listObjClass)
        {
            filterControl.IsActive = false;
            classFilterList.Add(filterControl.ClassType);
        }
        CheckResetBtnState();
    }

    /// <summary>
    /// Empties the class picks and marks every scanned class button unpicked.
    /// </summary>
    public void OnClearClass()
    {
        classFilterList.Clear();
        foreach (FilterClassTypeController filterControl in listObjClass)
        {
            filterControl.IsActive = true;
        }

        CheckResetBtnState();
    }

    /// <summary>
    /// Replaces listObjClass with the currently active class buttons and marks each unpicked,
    /// leaving classFilterList as it is.
    /// </summary>
    void OnClearClassCheck()
    {
        listObjClass.Clear();
        foreach (FilterClassTypeController filterControl in listClassHolder.GetComponentsInChildren<FilterClassTypeController>())
        {
            filterControl.IsActive = true;
            listObjClass.Add(filterControl);
        }

        CheckResetBtnState();
    }

    /// <summary>
    /// The scan is deferred to the end of the frame, after the tab has been activated, since
    /// inactive children are not returned. Afterwards IsFilterAllClass reads true until
    /// OnConfirmClass sets it.
    /// </summary>
    IEnumerator OnInitClassFilter()
    {
        yield return new WaitForEndOfFrame();
        OnClearClassCheck();

        IsFilterAllClass = true;
    }

    /// <summary>
    /// Runs for each class button. Its BindingContext must carry an AppData.MasterMonsterClass,
    /// whose Id is stored as the button's ClassType.
    /// </summary>
    public void OnAddButton(GameObject gameObject)
    {
        AppData.MasterMonsterClass classData = (AppData.MasterMonsterClass)gameObject.GetComponent<Foundation.Databinding.View.BindingContext>().DataInstance;

        FilterClassTypeController button = gameObject.GetComponent<FilterClassTypeController>();
        button.ClassType = classData.Id;
    }

    /// <summary>
    /// Restores defaults in order: status, class and element picks first, then the default sort
    /// button, favourites off and both all-mode flags on.
    /// </summary>
    public void OnResetClick()
    {
        OnClearAllStatus();
        OnClearClass();
        // OnCheckAllElement toggles the switch, so it is called only when element mode is on.
        if (listFilter[0].IsActive == true) OnCheckAllElement();

        // When curSortType is already the default button, this sets it to true and then back to
        // false, so it stays chosen.
        curSortType.IsActive = true;
        defaultSortType.IsActive = false;
        curSortType = defaultSortType;
        SortType = defaultSortType.SortType;
        SortText = defaultSortType.GetComponentInChildren<TMPro.TextMeshProUGUI>().text;
        IsFavoriteSort = false;
        IsFilterAllClass = true;
        IsFilterAllStatus = true;

        // IsBlockReset ends true only if defaultSortType's SortType is ATTRIBUTE.
        CheckResetBtnState();
    }

    /// <summary>
    /// Finds an AwakeViewModel with FindObjectOfType on first use and caches it. A failed lookup or
    /// a destroyed instance compares equal to null, so the next read searches again.
    /// </summary>
    public AwakeViewModel AwakeViewModel
    {
        get
        {
            if ( this._awakeViewModel == null ) {
                this._awakeViewModel = GameObject.FindObjectOfType< AwakeViewModel >();
            }
            return this._awakeViewModel;
        }
    }
    AwakeViewModel _awakeViewModel;
}
