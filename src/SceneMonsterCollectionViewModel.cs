using System.Collections.Generic;
using Foundation.Databinding.Model;
using AppData;

/// <summary>
/// The monster collection screen: one tile a master monster shown in the collection, collected
/// ones first lit, the rest dark. The sort and filter state lives here; the sort dialog
/// (DialogSortMonsterCollection) reads it in its PassParams, writes it back on confirm and sets
/// doSort when anything changed, and the list is then sorted again in OnConfirmSort. The default is
/// collection number order with no filter.
/// </summary>
public class SceneMonsterCollectionViewModel : SceneContext
{
    private UserMonsterCollectionService collectionService = SF.Get<UserMonsterCollectionService>();

    private ObservableCollection<MonsterCollectionIconController> _listCollection = new ObservableCollection<MonsterCollectionIconController>();

    /// <summary>
    /// Every tile, built once from the master data in BeforeLoad; ListCollection is the sorted and
    /// filtered view of it.
    /// </summary>
    private List<MonsterCollectionIconController> listAll = new List<MonsterCollectionIconController>();

    public MonsterService.UserMonsterSortEnum preSortType = MonsterService.UserMonsterSortEnum.COLLECTION_NO;
    public List<AttributeTypeEnum> attFilterList = new List<AttributeTypeEnum>();
    public List<string> classFilterList = new List<string>();
    public List<StatusTypeEnum> StatusFilterList = new List<StatusTypeEnum>();
    /// <summary>
    /// Kept for the dialog. Collection tiles are master monsters, which have no favourite mark, so
    /// it does not narrow the list.
    /// </summary>
    public bool isFavoriteSort = false;
    /// <summary>
    /// Set by the sort dialog on confirm: true when the choice changed and the list must be sorted
    /// again.
    /// </summary>
    public bool doSort = false;

    private bool _isFilterAllClass = true;
    private bool _isFilterAllStatus = true;
    private string _sortText = GameDefine.COLLECTION_NO_SORT_TYPE;
    private bool _isBlinkSort = false;

    public ObservableCollection<MonsterCollectionIconController> ListCollection
    {
        get { return _listCollection; }
        set
        {
            _listCollection = value;
            NotifyProperty("ListCollection", value);
        }
    }

    /// <summary>
    /// Setting it on empties classFilterList, as "all classes" needs no list.
    /// </summary>
    public bool IsFilterAllClass
    {
        get { return _isFilterAllClass; }
        set
        {
            _isFilterAllClass = value;
            if (_isFilterAllClass)
            {
                classFilterList = new List<string>();
            }
        }
    }

    public bool IsFilterAllStatus
    {
        get { return _isFilterAllStatus; }
        set
        {
            _isFilterAllStatus = value;
            if (_isFilterAllStatus)
            {
                StatusFilterList = new List<StatusTypeEnum>();
            }
        }
    }

    public string SortText
    {
        get { return _sortText; }
        set
        {
            _sortText = value;
            NotifyProperty("SortText", value);
        }
    }

    /// <summary>
    /// True while the sort or a filter differs from the default, so the sort button blinks.
    /// </summary>
    public bool IsBlinkSort
    {
        get { return _isBlinkSort; }
        set
        {
            _isBlinkSort = value;
            NotifyProperty("IsBlinkSort", value);
        }
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.MONSTER; }
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();
        listAll = collectionService.GetListCollection();
    }

    /// <summary>
    /// Each visit re-reads which monsters are collected, then shows the list with the current sort.
    /// </summary>
    public override void BeforeShow()
    {
        base.BeforeShow();
        foreach (MonsterCollectionIconController item in listAll)
        {
            item.RefreshData(item.MasterMonster);
        }
        RefreshListCollection();
    }

    public void OnSortClick()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SORT_MONSTER_COLLECTION, DialogContext.CreateCallBacks(OnConfirmSort));
    }

    /// <summary>
    /// Callback of the sort dialog's confirm; sorts again only when the dialog changed something.
    /// </summary>
    public void OnConfirmSort(params object[] args)
    {
        if (doSort)
        {
            doSort = false;
            RefreshListCollection();
        }
    }

    /// <summary>
    /// Fills ListCollection in place (so the bound list keeps its collection) from the service's
    /// sort of every tile with the current sort type and filters.
    /// </summary>
    public void RefreshListCollection()
    {
        List<MonsterCollectionIconController> sorted = collectionService.SortListCollection(listAll, preSortType, attFilterList,
            IsFilterAllClass ? null : classFilterList, IsFilterAllStatus ? null : StatusFilterList);

        ListCollection.Clear();
        foreach (MonsterCollectionIconController item in sorted)
        {
            ListCollection.Add(item);
        }

        IsBlinkSort = preSortType != MonsterService.UserMonsterSortEnum.COLLECTION_NO || !IsFilterAllClass || !IsFilterAllStatus || isFavoriteSort || attFilterList.Count > 0;
    }
}
