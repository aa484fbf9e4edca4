/*
 * A sort and filter dialog for stamps. It keeps a filter choice and a sort choice, and IsDefault
 * is recomputed after each change. OK returns both choices through DialogCallBack with result 0.
 */
using UnityEngine;
using Foundation.Databinding;
using UnityEngine.EventSystems;


public class DialogSortStampViewModel : DialogContext
{
    FilterStampType filterStampType;
    SortStampType sortStampType;
    /// <summary>
    /// True only when the filter is ALL and the sort is NONE; the bound view can use it, for
    /// example to disable a reset button.
    /// </summary>
    private bool _isDefault;

    public FilterStampType FilterStampType
    {
        get { return filterStampType; }
        set
        {
            filterStampType = value;
            NotifyProperty("FilterStampType", value);
            this.CheckIsDefault();
        }
    }

    public SortStampType SortStampType
    {
        get { return sortStampType; }
        set
        {
            sortStampType = value;
            NotifyProperty("SortStampType", value);
            this.CheckIsDefault();
        }
    }

    public bool IsDefault
    {
        get { return _isDefault; }
        set
        {
            _isDefault = value;
            NotifyProperty("IsDefault", value);
        }
    }

    public DialogSortStampViewModel()
    {

    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();        
    }

    /// <summary>
    /// Two arguments, the current filter and then the current sort, seed the dialog; any other
    /// count keeps the defaults.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        if (args != null && args.Length == 2) {
            this.FilterStampType = (FilterStampType)args[0];
            this.SortStampType = (SortStampType)args[1];

        }
    }

    /// <summary>
    /// Restores the pair that makes IsDefault true.
    /// </summary>
    public void ResetSortAndFilter()
    {
        this.FilterStampType = FilterStampType.ALL;
        this.SortStampType = SortStampType.NONE;
    }

    public void OnClickFilter(int _filterStampType)
    {
        // Button indexes 0 to 2 map to ALL, LIMIT and UNLIMIT; any other index leaves the filter
        // unchanged.
        switch (_filterStampType)
        {
            case 0:
                this.FilterStampType = FilterStampType.ALL;
                break;
            case 1:
                this.FilterStampType = FilterStampType.LIMIT;
                break;
            case 2:
                this.FilterStampType = FilterStampType.UNLIMIT;
                break;
        }
    }

    public void OnClickSort(int _sortStampType)
    {
        // Index 0 sorts by last received and 1 by Japanese alphabet; NONE is only reachable
        // through ResetSortAndFilter.
        switch (_sortStampType)
        {
            case 0:
                this.SortStampType = SortStampType.LAST_RECEIVE;
                break;
            case 1:
                this.SortStampType = SortStampType.ALPHABET_JP;
                break;
        }
    }

    public void OnClickChange()
    {
        this.DialogCallBack(0, filterStampType, sortStampType);
    }

    void CheckIsDefault()
    {
        // Reads both properties, so it gives the right result whichever setter calls it.
        this.IsDefault = this.FilterStampType == FilterStampType.ALL && this.SortStampType == SortStampType.NONE;
    }
}
