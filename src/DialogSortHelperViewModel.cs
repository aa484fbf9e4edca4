/*
 * Runs the helper-selection sort and filter dialog. It reads the sort type, favorite flag and
 * attribute, class and status filters from the helper selection scene, lets button handlers change
 * local copies, and writes them back in OnConfirmSort before raising the dialog callback. A true
 * first argument to PassParams resets all choices right after they are loaded. BeforeLoad must run
 * before anything else, because the handlers index the element and status buttons it collects.
 * Element and class buttons mark a selection with IsActive false and status buttons with IsActive
 * true, and each handler ends by recomputing IsBlockReset.
 */
using Foundation.Databinding;
using Foundation.Databinding.View;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static SF;
using AppData;

public class DialogSortHelperViewModel : DialogContext
{
    //===============================================================
    public SceneHelperSelectionViewModel mainController;

    /// <summary>
    /// Local sort choice; it is loaded from the scene's preSortType and returned only in
    /// OnConfirmSort.
    /// </summary>
    private UserFriendService.FriendSortEnum SortType;

    public SortFriendTypeController curSortType;
    public SortFriendTypeController defaultSortType;

    public GameObject listElementHolder;

    public GameObject DialogMain;

    public GameObject listClassHolder;

    public GameObject listStatusHolder;

    /// <summary>
    /// Label of the picked sort item, returned with SortType. It starts as
    /// GameDefine.ATTRIBUTE_SORT_TYPE and changes on an item click or a reset.
    /// </summary>
    private string SortText;

    [SerializeField]
    private bool _isFavoriteSort;

    [SerializeField]
    private bool _isBlockReset;

    /// <summary>
    /// Guards the class-button coroutine so that it starts only once per load.
    /// </summary>
    private bool isInitClass;

    public List<FilterElementController> listFilter = new List<FilterElementController>(); //存放10個屬性filter button

    public List<AttributeTypeEnum> listAttType = new List<AttributeTypeEnum>(); //存放aattribute filter enum

    public List<string> classFilterList = new List<string>(); //存放class filter list

    public List<StatusTypeEnum> listStatusType = new List<StatusTypeEnum>(); //存放status filter enum

    private List<FilterStatusController> listObjStatus = new List<FilterStatusController>(); //存放status button

    private List<FilterClassTypeController> listObjClass = new List<FilterClassTypeController>(); //存放class button

    private UserMonsterService userMonsterService = SF.Get<UserMonsterService>();
    private List<MasterMonsterClass> classButtonList = new List<MasterMonsterClass>();
    /// <summary>
    /// Source list for the bound class buttons; each created button gets its Id through
    /// OnAddButton.
    /// </summary>
    public List<MasterMonsterClass> ClassButtonList
    {
        get { return classButtonList; }
        set { classButtonList = value; NotifyProperty("ClassButtonList", classButtonList); }
    }

    public bool IsFavoriteSort
    {
        get { return _isFavoriteSort; }
        set { _isFavoriteSort = value; NotifyProperty("IsFavoriteSort", value); }
    }

    private bool _isFilterAllClass = true;
    public bool IsFilterAllClass
    {
        get { return _isFilterAllClass; }
        set { _isFilterAllClass = value; NotifyProperty("IsFilterAllClass", value); }
    }

    private bool _isFilterAllStatus = true;
    public bool IsFilterAllStatus
    {
        get { return _isFilterAllStatus; }
        set { _isFilterAllStatus = value; NotifyProperty("IsFilterAllStatus", value); }
    }

    private bool _isShowClassTab = true;
    public bool IsShowClassTab
    {
        get { return _isShowClassTab; }
        set { _isShowClassTab = value; NotifyProperty("IsShowClassTab", value); }
    }

    private bool _isShowStatusTab = true;
    public bool IsShowStatusTab
    {
        get { return _isShowStatusTab; }
        set { _isShowStatusTab = value; NotifyProperty("IsShowStatusTab", value); }
    }

    /// <summary>
    /// Set by CheckResetBtnState: true only while every choice is at its default.
    /// </summary>
    public bool IsBlockReset
    {
        get { return _isBlockReset; }
        set { _isBlockReset = value; NotifyProperty("IsBlockReset", value); }
    }

    /// <summary>
    /// Gathers the element and status buttons from their holders. Handlers read listFilter[0] as
    /// the all-elements button, so an empty element holder makes them throw.
    /// </summary>
    public override void BeforeLoad()
    {
        base.BeforeLoad();
        SortText = GameDefine.ATTRIBUTE_SORT_TYPE;
        IsShowClassTab = false;
        IsShowStatusTab = false;
        isInitClass = false;

        ClassButtonList = userMonsterService.GetMonsterClassList();
        IsBlockReset = true;

        // Clearing before collecting keeps a repeated load from listing the same buttons twice.
        listFilter.Clear();
        foreach (FilterElementController felement in listElementHolder.GetComponentsInChildren<FilterElementController>())
        {
            listFilter.Add(felement);
        }

        // listObjStatus fixes how many statuses count as "all" in OnConfirmStatus.
        listObjStatus.Clear();
        foreach (FilterStatusController Status in listStatusHolder.GetComponentsInChildren<FilterStatusController>())
        {
            listObjStatus.Add(Status);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        // Tries the plain helper selection scene first.
        mainController = (SceneHelperSelectionViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_HELPER_SELECTION, null, RefContextPositon.FORWARD);
        // If that context is missing or not currently shown, the GSB helper selection scene
        // becomes the source and target instead.
        if (mainController == null || mainController.Status != ContextStatus.SHOW)
        {
            mainController = (SceneHelperSelectionViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_HELPER_SELECTION_GSB, null, RefContextPositon.FORWARD);
        }
        
        // Starting state comes from the scene; the class and status lists below are filled item by
        // item, so the scene's lists stay unchanged until confirm.
        IsFilterAllClass = mainController.IsFilterAllClass;
        IsFilterAllStatus = mainController.IsFilterAllStatus;
        SortType = mainController.preSortType;
        IsFavoriteSort = mainController.isFavoriteSort;
        // The element list is copied, so element clicks stay local until OnConfirmSort.
        listAttType = new List<AttributeTypeEnum>(mainController.attFilterList);
        // Clearing first drops whatever a previous opening left in the local lists.
        listStatusType.Clear();
        classFilterList.Clear();

        foreach (var status in mainController.StatusFilterList)
        {
            listStatusType.Add(status);
        }

        foreach (var monsterClass in mainController.classFilterList)
        {
            classFilterList.Add(monsterClass);
        }

        // With no arguments, the loaded choices are kept.
        if (args != null && args.Length > 0)
        {
            // The first argument is read through its text, so true or "True" triggers a full reset
            // and text that is not a boolean makes bool.Parse throw. The reset needs the button
            // lists from BeforeLoad.
            if (bool.Parse(args[0].ToString()))
            {
                OnResetClick();
            }
        }
    }

    /// <summary>
    /// Reset stays blocked only when the class and status filters are "all", favorite is off, the
    /// sort is ATTRIBUTE, and the all-elements button is at IsActive false.
    /// </summary>
    private void CheckResetBtnState()
    {
        if (IsFilterAllClass
            && IsFilterAllStatus
            && !IsFavoriteSort
            && SortType == UserFriendService.FriendSortEnum.ATTRIBUTE
            && !listFilter[0].IsActive)
        {
            IsBlockReset = true;
        }
        else
        {
            IsBlockReset = false;
        }
    }

    //インスペクタで使用。表示時に呼ばれる
    public override void BeforeShow()
    {
        base.BeforeShow();
        // Shows the current sort item as chosen (IsActive false) when the dialog appears.
        curSortType.IsActive = false;
        CheckResetBtnState();
    }

    //インスペクタで使用。ソート項目ボタンクリックで呼ばれる
    public void OnThisItemClick(GameObject control)
    {
        // Unmarks the previous item first, so exactly one sort item looks chosen.
        curSortType.IsActive = true;
        curSortType = control.GetComponent<SortFriendTypeController>();
        curSortType.IsActive = false;
        // The all-filter flags go to the scene immediately on an item click, not only on confirm.
        mainController.IsFilterAllClass = IsFilterAllClass;
        mainController.IsFilterAllStatus = IsFilterAllStatus;
        SortType = curSortType.SortType;
        SortText = control.GetComponentInChildren<TMPro.TextMeshProUGUI>().text;
        CheckResetBtnState();
    }

    //インスペクタで使用。確認ボタンクリックで呼ばれる
    public void OnConfirmSort()
    {
        // Passes the list object itself; the scene and the dialog share it until PassParams copies
        // it again.
        mainController.attFilterList = listAttType;
        mainController.preSortType = SortType;
        mainController.isFavoriteSort = IsFavoriteSort;
        // After clearing, "all" is expressed as an empty list. For example, all statuses with two
        // statuses picked sends an empty status list.
        mainController.classFilterList.Clear();
        mainController.StatusFilterList.Clear();

        // Specific classes are copied only when the class filter is on.
        if (!IsFilterAllClass)
        {
            foreach (string m_class in classFilterList)
            {
                mainController.classFilterList.Add(m_class);
            }
        }

        if (!IsFilterAllStatus)
        {
            foreach (StatusTypeEnum status in listStatusType)
            {
                mainController.StatusFilterList.Add(status);
            }
        }

        mainController.IsFilterAllClass = IsFilterAllClass;
        mainController.IsFilterAllStatus = IsFilterAllStatus;

        // Callback with code 0, the sort label and the sort type.
        DialogCallBack(0, SortText, SortType);
    }

    public void CheckFavoriteFilter()
    {
        IsFavoriteSort = !IsFavoriteSort;
        CheckResetBtnState();
    }

    //---------- 屬性ボタン（ここから）　全体制御用 ----------//
    public void OnCheckAllElement()
    {
        // Toggles the all-elements button and resets each single element button to IsActive true
        // (unselected).
        listFilter[0].IsActive = !listFilter[0].IsActive;

        for (int i = 1; i < listFilter.Count; i++)
        {
            listFilter[i].IsActive = true;
        }

        // With the all button at IsActive false, no attribute filter remains.
        if (!listFilter[0].IsActive)
        {
            listAttType.Clear();
        }

        CheckResetBtnState();
    }

    public void OnThisElementClick(GameObject control)
    {
        var ElementController = control.GetComponent<FilterElementController>();
        // A single element click moves the all-elements button off its default state.
        listFilter[0].IsActive = true;

        // IsActive true is unselected, so this branch selects the attribute and records it; the
        // other branch drops it.
        if (ElementController.IsActive)
        {
            ElementController.IsActive = false;
            listAttType.Add(ElementController.AttType);
        }
        else
        {
            ElementController.IsActive = true;
            listAttType.Remove(ElementController.AttType);
        }

        CheckResetBtnState();
    }
    //---------- 屬性ボタン（ここまで）----------//

    //---------- 職業ボタン（ここから）　全体制御用 ----------//
    public void OnToggleFilterAllClass(bool isAll)
    {
        IsFilterAllClass = isAll;
        // Specific classes open the class tab.
        IsShowClassTab = !isAll;

        if (!IsFilterAllClass)
        {
            // The bound class buttons are gathered one frame later, and only the first time.
            if (!isInitClass)
            {
                isInitClass = true;
                StartCoroutine(OnInitClassFilter());
            }
            // The main panel stays hidden until OnConfirmClass.
            DialogMain.SetActive(false);
        }

        CheckResetBtnState();
    }
    //---------- 職業ボタン（ここまで）----------/

    //---------- 狀態ボタン（ここから）　全体制御用 ----------/
    public void OnThisStatusClick(FilterStatusController control)
    {
        // Status buttons use IsActive true as selected, so this branch deselects and removes the
        // status.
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
        // Specific statuses open the status tab.
        IsShowStatusTab = !isAll;

        // "All statuses" also clears the status selection.
        if (isAll)
        {
            OnClearAllStatus();
        }

        // The main panel hides while statuses are picked and returns in OnConfirmStatus.
        if (!IsFilterAllStatus)
        {
            DialogMain.SetActive(false);
        }

        CheckResetBtnState();
    }

    //---------- 狀態ボタン（ここまで）----------//

    //---------- 安排ボタン（ここから）　全体制御用 ----------//
    public void OnConfirmStatus()
    {
        DialogMain.SetActive(true);
        IsShowStatusTab = false;

        // Zero statuses, or as many as there are buttons (for example 3 of 3), means "all
        // statuses"; a partial pick leaves the flag unchanged.
        if (listStatusType.Count <= 0 || listStatusType.Count == listObjStatus.Count)
        {
            IsFilterAllStatus = true;
        }

        CheckResetBtnState();
    }

    //全選擇
    public void OnSelectAllStatus()
    {
        // Every status is marked selected and listed once.
        listStatusType.Clear();
        foreach (FilterStatusController fstatus in listObjStatus)
        {
            fstatus.IsActive = true;
            listStatusType.Add(fstatus.SttType);
        }

        CheckResetBtnState();
    }

    //全消除
    public void OnClearAllStatus()
    {
        listStatusType.Clear();
        // Every status button goes back to unselected after the list is emptied.
        foreach (FilterStatusController fclass in listObjStatus)
        {
            fclass.IsActive = false;
        }

        CheckResetBtnState();
    }
    //---------- 安排ボタン（ここまで）　全体制御用----------//

    //---------- 職業ボタン（ここから）　全体制御用 ----------//
    public void OnClassClick(GameObject control)
    {
        var ClassController = control.GetComponent<FilterClassTypeController>();

        // IsActive false means selected for class buttons, so this branch adds the class and the
        // other removes it.
        if (ClassController.IsActive)
        {
            ClassController.IsActive = false;
            classFilterList.Add(ClassController.ClassType);
        }
        else
        {
            ClassController.IsActive = true;
            classFilterList.Remove(ClassController.ClassType);
        }

        CheckResetBtnState();
    }

    //---------- 職業ボタン（ここまで）----------//

    //---------- 安排ボタン（ここから）　全体制御用 ----------//
    public void OnConfirmClass()
    {
        DialogMain.SetActive(true);
        IsShowClassTab = false;

        // Nothing picked, or every class picked (for example 6 of 6), switches back to all
        // classes; a partial pick such as 2 of 6 keeps the filter.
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

    //全選擇
    public void OnSelectAllClass()
    {
        classFilterList.Clear();
        foreach (FilterClassTypeController fclass in listObjClass)
        {
            // Selecting a class here means IsActive false, and each ClassType is listed once.
            fclass.IsActive = false;
            classFilterList.Add(fclass.ClassType);
        }

        CheckResetBtnState();
    }

    //全消除
    public void OnClearClass()
    {
        // Every class button shows as unselected; before the coroutine has collected them, only
        // the list is emptied.
        foreach (FilterClassTypeController fclass in listObjClass)
        {
            fclass.IsActive = true;
        }
        classFilterList.Clear();

        CheckResetBtnState();
    }

    //for mod 19種 clear職業選取內容
    void OnClearClassCheck()
    {
        // Rebuilds listObjClass from the holder's current children, the set OnConfirmClass counts
        // against.
        listObjClass.Clear();

        // Collects the class buttons the binding created and shows each one selected only when its
        // class is already in classFilterList, then refreshes the reset button.
        foreach (FilterClassTypeController fclass in listClassHolder.GetComponentsInChildren<FilterClassTypeController>())
        {
            fclass.IsActive = !classFilterList.Contains(fclass.ClassType);
            listObjClass.Add(fclass);
        }
        // The button states may have changed, so the reset state is recomputed here as well.
        CheckResetBtnState();
    }

    //for mod 19種 選択 職業選択リストが正常に反映するために、時間差参照
    IEnumerator OnInitClassFilter()
    {
        // Waits for the end of the frame so the binding has created the class buttons.
        yield return new WaitForEndOfFrame();
        OnClearClassCheck();
        // The all-class flag returns to true after collecting; OnConfirmClass decides it later
        // from the selection.
        IsFilterAllClass = true; //for mod 19種 ここから始まって選択状態に	
    }

    //for mod 19種 button付与
    public void OnAddButton(GameObject gameObject)
    {
        // Takes the MasterMonsterClass bound to the new button and stores its Id as ClassType, the
        // value kept in classFilterList.
        var model = (MasterMonsterClass)gameObject.GetComponent<BindingContext>().DataInstance;
        gameObject.GetComponent<FilterClassTypeController>().ClassType = model.Id;
    }
    //---------- 職業ボタン（ここまで）----------//

    public void OnResetClick()
    {
        // Clears statuses and classes first.
        OnClearAllStatus();
        OnClearClass();

        // OnCheckAllElement flips the all-elements button, so it is called only when that button
        // is at IsActive true; this leaves it at IsActive false and clears the attributes.
        if (listFilter[0].IsActive)
        {
            OnCheckAllElement();
        }

        // Unmarks the current item and marks the default item as chosen, then makes it current.
        curSortType.IsActive = true;
        defaultSortType.IsActive = false;
        curSortType = defaultSortType;

        // Restores the default sort, its label and the default flags before the final reset check.
        SortType = defaultSortType.SortType;
        SortText = defaultSortType.GetComponentInChildren<TMPro.TextMeshProUGUI>().text;
        IsFavoriteSort = false;
        IsFilterAllClass = true;
        IsFilterAllStatus = true;

        CheckResetBtnState();
    }
}
