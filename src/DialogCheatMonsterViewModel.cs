/*
 * Cheat dialog that lists the CheatMonsterTypeEnum values sorted by lowercase name, filters them
 * with a search box, and runs the chosen cheat through CheatDataService before hiding. Awake
 * builds the full lists. Start focuses the search field and reapplies the last search, which is
 * kept in a static field so it carries over to the next time the dialog opens. Search results
 * replace only the list of the current Tab. Switching tabs restores the full lists if either one
 * was filtered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using UnityEngine;
using UnityEngine.UI;
using Foundation.Databinding;
using UnityEngine.EventSystems;
using AppData;
using Battle;

public class DialogCheatMonsterViewModel : DialogContext
{
    /// <summary>
    /// The member names are what the search matches and what the lists are sorted by, so renaming a
    /// member changes both.
    /// </summary>
    public enum CheatMonsterTypeEnum
    {
        Exit,
        AddMonster,
        AddMonsterWithConfig,
    }

    public static bool isHideCheat = false;
    /// <summary>
    /// Static, so the text outlives this dialog instance; Start reapplies it when the dialog next
    /// opens.
    /// </summary>
    static string lastSearch = string.Empty;

    GUIStyle style;

    public InputField inputSearch;
    bool isShowAchievement = false;
    string systemInfo = string.Empty;

    /// <summary>
    /// DefaultList0 and DefaultList1 keep the unfiltered contents; OnTabClick compares the bound
    /// lists against them to see whether a filter is active.
    /// </summary>
    List<CheatMonsterTypeEnum> DefaultList0 = new List<CheatMonsterTypeEnum>();
    List<CheatMonsterTypeEnum> DefaultList1 = new List<CheatMonsterTypeEnum>();
    /// <summary>
    /// InitListCheat fills only list 0, so ListCheat1 stays empty until a search is run while Tab
    /// is 1.
    /// </summary>
    public ObservableCollection<CheatMonsterTypeEnum> ListCheat0 = new ObservableCollection<CheatMonsterTypeEnum>();
    public ObservableCollection<CheatMonsterTypeEnum> ListCheat1 = new ObservableCollection<CheatMonsterTypeEnum>();


    public DialogCheatMonsterViewModel()
    {
    }

    /// <summary>
    /// Looked up through SF on each access instead of being stored in a field.
    /// </summary>
    CheatDataService cheatService
    {
        get
        {
            return SF.Get<CheatDataService>();
        }
    }

    private int _tab;
    /// <summary>
    /// The setter notifies bindings, and the value decides which list ChangeRecommend rewrites.
    /// </summary>
    public int Tab
    {
        get
        {
            return this._tab;
        }

        set
        {
            this._tab = value;
            this.NotifyProperty("Tab", this._tab);
        }
    }

    public override void PassParams(params object[] args)
    {
    }

    protected override void Awake()
    {
        base.Awake();

        // Fills the lists before Start runs, so a restored search filters an already full list.
        InitListCheat();

        style = new GUIStyle();
        style.fontSize = 60;
        style.normal.textColor = Color.white;

    }

    void Start()
    {
        // Selecting the input field lets the user type a search straight away.
        EventSystem.current.SetSelectedGameObject(inputSearch.gameObject, null);
        // Reapplies the previous search; OnChangeInputSearch stores the same text back into
        // lastSearch.
        if (!string.IsNullOrEmpty(lastSearch))
        {
            inputSearch.text = lastSearch;
            OnChangeInputSearch();
        }
    }

    public override void AfterShow()
    {
        base.AfterShow();

        var canvas = GetComponent<Canvas>();
        if (canvas != null)
        {
            // Sorting order 80 draws this canvas above canvases with a lower order.
            canvas.sortingOrder = 80;
        }
    }

    void InitListCheat()
    {
        var allCheats = ArrayAllCheat();

        DefaultList0.Clear();
        DefaultList1.Clear();

        ListCheat0.Clear();
        ListCheat1.Clear();


        for (int i = 0; i < allCheats.Length; i++)
        {
            DefaultList0.Add((CheatMonsterTypeEnum)allCheats.GetValue(i));
            ListCheat0.Add((CheatMonsterTypeEnum)allCheats.GetValue(i));
        }

    }

    /// <summary>
    /// Enum.GetValues returns a fresh array, which is sorted in place by lowercase name, for
    /// example "addmonster" &lt; "addmonsterwithconfig" &lt; "exit".
    /// </summary>
    Array ArrayAllCheat()
    {
        var allCheats = Enum.GetValues(typeof(CheatMonsterTypeEnum));
        CheatEnumComparer comparer = new CheatEnumComparer();
        Array.Sort(allCheats, comparer);
        return allCheats;
    }

    public void OnChangeInputSearch()
    {
        // The text is trimmed first, so a search of only spaces counts as empty and restores the
        // full lists.
        var searchText = inputSearch.text.Trim();
        lastSearch = searchText;
        if (string.IsNullOrEmpty(searchText))
        {
            InitListCheat();
        }
        else
        {
            ChangeRecommend(searchText);
        }
    }

    public void OnTabClick(int tab)
    {
        // A bound list shorter than its default means a filter is applied; both lists are rebuilt,
        // but the search box text is left as it is.
        if (ListCheat0.Count < DefaultList0.Count || ListCheat1.Count < DefaultList1.Count)
        {
            InitListCheat();
        }

        // Values outside 0..1 leave Tab unchanged, although the lists may already have been reset.
        if (tab >= 0 && tab <= 1)
        {
            Tab = tab;
        }
    }

    public void OnExitClick()
    {
        DialogCallBack(10);
    }

    void ChangeRecommend(string text)
    {
        var recommends = GetRecommends(text);

        // Only the active tab's list is replaced; the other tab keeps whatever it showed before.
        switch (Tab)
        {
            case 0:
                ListCheat0.Clear();
                foreach (var item in recommends)
                {
                    ListCheat0.Add(item);
                }
                break;
            case 1:
                ListCheat1.Clear();
                foreach (var item in recommends)
                {
                    ListCheat1.Add(item);
                }
                break;
            default:
                break;
        }
    }

    List<CheatMonsterTypeEnum> GetRecommends(string text)
    {
        var matches = new List<CheatMonsterTypeEnum>();
        var lowText = text.Trim().ToLower();
        // The split uses single spaces, so "add  config" yields an empty middle term, and
        // Contains("") matches every name.
        var listSearch = lowText.Split(' ');

        //search result
        if (listSearch.Length <= 1)
        {
            var allCheats = ArrayAllCheat();
            foreach (CheatMonsterTypeEnum item in allCheats)
            {
                var lowItem = item.ToString().ToLower();
                if (lowItem.Contains(lowText) || lowText.Contains(lowItem))
                {
                    matches.Add(item);
                }
            }
        }
        else
        {
            var allCheats = ArrayAllCheat();
            foreach (CheatMonsterTypeEnum item in allCheats)
            {
                var lowItem = item.ToString().ToLower();
                var countTrue = 0;
                // With several terms, each one must appear in the name; "add config" gives
                // countTrue 2 of 2 only for AddMonsterWithConfig.
                foreach (var itemResult in listSearch)
                {
                    if (lowItem.Contains(itemResult.Trim()))
                    {
                        countTrue++;
                    }
                }
                if (countTrue == listSearch.Length)
                {
                    matches.Add(item);
                }
            }
        }

        return matches;
    }

    public void ItemClick(CheatMonsterTypeEnum val)
    {
        // Exit and any unlisted value do nothing here, but the dialog still hides.
        switch (val)
        {
            case CheatMonsterTypeEnum.AddMonster:
                AddMonsters();
                break;
            case CheatMonsterTypeEnum.AddMonsterWithConfig:
                AddMonsterWithConfig();
                break;
            default:
                break;
        }
        Hide();
    }

    void AddMonsters()
    {
        cheatService.AddMonsters();
    }

    void AddMonsterWithConfig()
    {
        cheatService.AddMonsterWithConfig();
    }
    void OnAddMonster(object[] args)
    {
        if (args != null && args.Length > 0)
        {
            var monster = (UserMonster)args[0];
            if (monster != null)
            {
            }
        }
    }

    #region abstract
    public override void BeforeShow()
    {
        base.BeforeShow();
    }

    /// <summary>
    /// Compares the lowercase names ordinally; ArrayAllCheat uses it, so list order is
    /// case-insensitive.
    /// </summary>
    public class CheatEnumComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            return String.Compare(x.ToString().ToLower(), y.ToString().ToLower(), StringComparison.Ordinal);
        }
    }

    #endregion
}
