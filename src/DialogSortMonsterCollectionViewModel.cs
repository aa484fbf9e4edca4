/*
 * Backs the sort-and-filter dialog opened over the monster collection screen. PassParams copies
 * that screen's sort type, favourite flag and element, class and status filters into local fields.
 * The click handlers edit only those copies, and OnConfirmSort writes them back and sets the
 * screen's doSort flag when anything differs. The class and status pickers are sub-tabs that hide
 * DialogMain while open; OnConfirmClass and OnConfirmStatus close them and fall back to all-class
 * or all-status mode when nothing or everything is picked. IsActive false marks a chosen sort,
 * element or class button, but a chosen status button has IsActive true. BeforeLoad must run
 * before any handler because it fills listFilter and listObjStatus.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Foundation.Databinding;
using Foundation.Databinding.View;

public class DialogSortMonsterCollectionViewModel : DialogContext
{
	public SceneMonsterCollectionViewModel mainController;

    /// <summary>
    /// Sort chosen in the dialog. It reaches the screen's preSortType only through OnConfirmSort,
    /// and CheckResetBtnState compares it with COLLECTION_NO.
    /// </summary>
    MonsterService.UserMonsterSortEnum SortType;

    /// <summary>
    /// curSortType is the sort button currently marked chosen (IsActive false), and defaultSortType
    /// is the button OnResetClick returns to.
    /// </summary>
    public SortTypeController curSortType, defaultSortType;

    /// <summary>
    /// The first active FilterElementController found under this holder becomes listFilter[0],
    /// which switches between all elements and a picked subset.
    /// </summary>
    public GameObject listElementHolder;

    /// <summary>
    /// Class buttons under this holder are scanned only after the class tab is first opened.
    /// </summary>
    public GameObject listClassHolder;

    public GameObject listStatusHolder;

    /// <summary>
    /// Main panel. It is hidden while the class or status tab is open and shown again by the
    /// confirm handlers and BeforeShow.
    /// </summary>
    public GameObject DialogMain;
    [SerializeField]
    private CanvasGroup classCanvasGroup;

    /// <summary>
    /// Label text of the chosen sort button. The screen receives it only when the confirmed sort
    /// type differs from its own.
    /// </summary>
    string SortText;

    [SerializeField]
    private bool _isFavoriteSort;

    [SerializeField]
    private bool _isBlockReset;

    /// <summary>
    /// Index 0 is read by CheckResetBtnState, OnCheckAllElement, OnThisElementClick and
    /// OnResetClick, so the list must be non-empty before any of them runs.
    /// </summary>
    public List<FilterElementController> listFilter = new List<FilterElementController>();
    /// <summary>
    /// Picked elements. An entry is added when its button goes from IsActive true to false, and the
    /// list is emptied when listFilter[0] is switched off.
    /// </summary>
    public List<AttributeTypeEnum> listAttType = new List<AttributeTypeEnum>();
    /// <summary>
    /// Picked statuses, matching the status buttons whose IsActive is true.
    /// </summary>
    public List<StatusTypeEnum> listStatusType = new List<StatusTypeEnum>();

    private UserMonsterService userMonsterService = SF.Get<UserMonsterService>();
    /// <summary>
    /// Its count is the "every status picked" threshold in OnConfirmStatus.
    /// </summary>
    private List<FilterStatusController> listObjStatus = new List<FilterStatusController>();
    /// <summary>
    /// Stays as left by the previous scan until OnInitClassFilter fills it. Its count is the "every
    /// class picked" threshold in OnConfirmClass.
    /// </summary>
    private List<FilterClassTypeController> listObjClass = new List<FilterClassTypeController>();

    /// <summary>
    /// Master class rows for the class tab. OnAddButton reads each row's Id from the button bound
    /// to it.
    /// </summary>
    private List<AppData.MasterMonsterClass> classButtonList = new List<AppData.MasterMonsterClass>();
    /// <summary>
    /// Ids of picked classes, taken from the ClassType of buttons switched to IsActive false.
    /// </summary>
    public List<string> classFilterList = new List<string>();

    private bool _isFilterAllClass = true;
    private bool _isFilterAllStatus = true;
    private bool _isShowClassTab = true;
    private bool _isShowStatusTab = true;
    /// <summary>
    /// Ensures the class buttons are scanned at most once per BeforeLoad.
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
    /// Like the other flags below, the setter stores the value and calls NotifyProperty under the
    /// property's own name. Bindings only see a change made through the property, not one written
    /// to the backing field.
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
    /// True while every setting equals its default. Only BeforeLoad and CheckResetBtnState set it.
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
    /// Resets the tab flags and the display text, then collects the element and status buttons
    /// under their holders. listFilter and listObjStatus are both rebuilt here.
    /// </summary>
    public override void BeforeLoad()
    {
        base.BeforeLoad();
        // Both sub-tabs start closed, so each load opens on the main panel.
        IsShowClassTab = false;
        IsShowStatusTab = false;
        // Cleared so the class buttons are scanned again the first time the class tab opens after
        // this load.
        isInitClass = false;
        SortText = GameDefine.COLLECTION_NO_SORT_TYPE;

        // Assigning through the property raises the notification so bindings receive the current
        // class list.
        ClassButtonList = userMonsterService.GetMonsterClassList();
        // Assumes defaults until BeforeShow runs CheckResetBtnState against the values PassParams
        // copied in.
        IsBlockReset = true;

        listFilter.Clear();
        // Without arguments, GetComponentsInChildren returns active components in hierarchy order.
        // That order fixes which button lands at index 0.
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
    
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // The dialog reads and writes this screen's fields directly, so the screen must be
        // registered under SCENE_MONSTER_COLLECTION before the dialog opens.
        mainController = (SceneMonsterCollectionViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_MONSTER_COLLECTION);
        IsFilterAllClass = mainController.IsFilterAllClass;
        IsFilterAllStatus = mainController.IsFilterAllStatus;
        SortType = mainController.preSortType;
        this.IsFavoriteSort = mainController.isFavoriteSort;

        // Lists are copied entry by entry rather than shared, so edits made in the dialog leave
        // the screen untouched until OnConfirmSort.
        listStatusType.Clear();
        classFilterList.Clear();
        foreach (StatusTypeEnum stt in mainController.StatusFilterList)
        {
            listStatusType.Add(stt);
        }
        // listAttType is reloaded from the screen's element filter.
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
    /// Recomputes IsBlockReset after each edit. For example, with every setting at its default
    /// except one picked element, listFilter[0].IsActive is true, so IsBlockReset becomes false.
    /// </summary>
    void CheckResetBtnState()
    {
        if (this.IsFilterAllClass == false ||
            this.IsFilterAllStatus == false ||
            IsFavoriteSort != false ||
            SortType != MonsterService.UserMonsterSortEnum.COLLECTION_NO ||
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
        // Marks the current sort button as chosen; IsActive false is the chosen state.
        curSortType.IsActive = false;

        // Shown again in case a sub-tab was left open and hid it the last time the dialog was
        // used.
        DialogMain.SetActive(true);

        CheckResetBtnState();
    }

    public void OnThisItemClick(GameObject control)
    {

        // The old button is set back to IsActive true before curSortType is reassigned, so only
        // one sort button shows as chosen.
        curSortType.IsActive = true;
        curSortType = control.GetComponent<SortTypeController>();
        curSortType.IsActive = false;
        SortType = curSortType.SortType;
        // Reads the first TextMeshProUGUI under the clicked button. This label becomes the
        // screen's SortText on confirm.
        SortText = control.GetComponentInChildren<TMPro.TextMeshProUGUI>().text;

         CheckResetBtnState();
    }

    /// <summary>
    /// Decides whether the dialog's settings differ from the screen's, copies them back if so, and
    /// always writes doSort before closing.
    /// </summary>
    public void OnConfirmSort()
    {
        bool isChange = false;
        // Any difference in sort type, favourite flag or either all-mode flag is enough, and the
        // list comparisons below are then skipped.
        if (SortType != mainController.preSortType
            || IsFavoriteSort != mainController.isFavoriteSort
            || IsFilterAllClass != mainController.IsFilterAllClass
            || IsFilterAllStatus != mainController.IsFilterAllStatus)
        {
            isChange = true;
        }

        if (!isChange)
        {
            // Compared as sets: equal counts, and every dialog entry found in the screen's list.
            // For example, screen {Fire, Water} against dialog {Water, Fire} gives no change.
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

            // The screen's class and status lists are compared only when it is not in the matching
            // all-mode. In all-mode, whatever list it holds is not checked.
            if (!mainController.IsFilterAllClass)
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

            if (!mainController.IsFilterAllStatus)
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

        if (isChange)
        {
            // The element list is replaced on every confirmed change, even when it was not the
            // part that differed.
            mainController.attFilterList.Clear();
            foreach (var atype in listAttType)
            {
                mainController.attFilterList.Add(atype);
            }
            // preSortType is read here before it is overwritten below, which is what limits the
            // label update to an actual change of sort type.
            if (SortType != mainController.preSortType)
            {
                mainController.SortText = SortText;
            }
            mainController.preSortType = SortType;

            mainController.isFavoriteSort = IsFavoriteSort;

            // Only copied in a filtered mode. In all-class mode the screen keeps its previous
            // class list, and only the flag at the end changes.
            if (!IsFilterAllClass)
            {
                mainController.classFilterList.Clear();

                foreach (var atype in classFilterList)
                {
                    mainController.classFilterList.Add(atype);
                }
            }

            if (!IsFilterAllStatus)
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
        // Written on every confirm, so a confirm with nothing changed sets doSort to false.
        mainController.doSort = isChange;
        DialogCallBack(0);
    }

    public void CheckFavoriteFilter()
    {
        IsFavoriteSort = !IsFavoriteSort;
        CheckResetBtnState();
    }

    /// <summary>
    /// Flips the element mode switch and marks every other element button unpicked (IsActive true).
    /// When the switch ends up off, the picked elements are dropped. For example, if it was on with
    /// {Fire} picked, it turns off and listAttType becomes empty.
    /// </summary>
    public void OnCheckAllElement()
    {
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
        // Any single element click puts the dialog into picked-subset mode.
        listFilter[0].IsActive = true;
        // An element button with IsActive true is unpicked, so the click picks it; an already
        // picked button is unpicked and its element removed.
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
    /// Status buttons use the opposite convention: IsActive true means picked.
    /// </summary>
    public void OnThisStatusClick(FilterStatusController control)
    {
        if (control.IsActive)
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
        // The status tab opens only when leaving all-status mode.
        IsShowStatusTab = !isAll;
        if(IsShowStatusTab)
        {
            // The main panel is hidden while the status tab is open.
            DialogMain.SetActive(false);
        }

        CheckResetBtnState();
    }

    public void OnConfirmStatus()
    {
        DialogMain.SetActive(true);
        IsShowStatusTab = false;

        // For example, with 6 status buttons, picking 0 or 6 returns to all-status mode. Picking 3
        // leaves the flag as it was, which is false after OnToggleFilterAllStatus opened the tab.
        if (listStatusType.Count <= 0 || listStatusType.Count == listObjStatus.Count)
        {
            IsFilterAllStatus = true;
        }

        CheckResetBtnState();
    }

    /// <summary>
    /// Picks every scanned status button and rebuilds listStatusType in listObjStatus order.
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

    public void OnClearAllStatus()
    {
        listStatusType.Clear();
        foreach (FilterStatusController filterControl in listObjStatus)
        {
            // For status buttons, IsActive false means unpicked.
            filterControl.IsActive = false;
        }

        CheckResetBtnState();
    }

    /// <summary>
    /// Switches class mode. Returning to all classes drops the picks, while leaving it opens the
    /// class tab and hides the main panel.
    /// </summary>
    public void OnToggleFilterAllClass(bool isAll)
    {
        IsFilterAllClass = isAll;
        IsShowClassTab = !isAll;

        if(isAll)
        {
            OnClearClass();
        }

        if (IsShowClassTab)
        {
            // Only the first opening per load starts the scan. Until that coroutine runs,
            // listObjClass still holds the previous scan's buttons.
            if (!isInitClass)
            {
                isInitClass = true;
                StartCoroutine(OnInitClassFilter());
            }

            DialogMain.SetActive(false);
        }

        CheckResetBtnState();
    }

    /// <summary>
    /// Same convention as elements: IsActive false means picked, and the button's ClassType is what
    /// goes into classFilterList.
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

        // Unlike OnConfirmStatus, the flag is set in both branches. For example, with 8 class
        // buttons and 2 picked, IsFilterAllClass becomes false.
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
    /// Picks every button in listObjClass.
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
    /// Empties the picks and marks every scanned class button unpicked. OnToggleFilterAllClass and
    /// OnResetClick both rely on it.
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
    /// Rescans the class buttons and marks each one unpicked. classFilterList is not touched here.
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
    /// Waits until the end of the frame, after the class tab has been switched on, before scanning,
    /// because the scan skips inactive objects. It then sets IsFilterAllClass back to true, and
    /// that value stands until OnConfirmClass recomputes it.
    /// </summary>
    IEnumerator OnInitClassFilter()
    {
        yield return new WaitForEndOfFrame();
        OnClearClassCheck();

        IsFilterAllClass = true;
    }

    /// <summary>
    /// Called for each generated class button. The button's BindingContext must hold an
    /// AppData.MasterMonsterClass, or the cast throws. Its Id becomes the ClassType that
    /// OnClassClick adds to classFilterList.
    /// </summary>
    public void OnAddButton(GameObject gameObject)
    {
        AppData.MasterMonsterClass classData = (AppData.MasterMonsterClass)gameObject.GetComponent<Foundation.Databinding.View.BindingContext>().DataInstance;

        FilterClassTypeController button = gameObject.GetComponent<FilterClassTypeController>();
        button.ClassType = classData.Id;
    }

    /// <summary>
    /// Clears status and class picks first, then switches element mode off only if it is on,
    /// because OnCheckAllElement flips rather than sets the switch.
    /// </summary>
    public void OnResetClick()
    {
        OnClearAllStatus();
        OnClearClass();
        if (listFilter[0].IsActive == true) OnCheckAllElement();

        // If curSortType is already defaultSortType, it is set to true and then false, so it still
        // ends up chosen.
        curSortType.IsActive = true;
        defaultSortType.IsActive = false;
        curSortType = defaultSortType;
        SortType = defaultSortType.SortType;
        SortText = defaultSortType.GetComponentInChildren<TMPro.TextMeshProUGUI>().text;
        IsFavoriteSort = false;
        IsFilterAllClass = true;
        IsFilterAllStatus = true;

        // Ends with IsBlockReset true only when defaultSortType's SortType is COLLECTION_NO.
        CheckResetBtnState();
    }
}
