using AppData;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The full friend list (SceneFriendFullList): every friend, sorted and filtered with the choice
/// made in the sort dialog (DialogSortFriend), which reads and writes the sort and filter fields
/// here and calls back OnConfirmSort with the label and the sort type. Each row is a
/// SortFriendController that reads myGuildId, SortType and the blink phase (isShowLevel, isBlink,
/// IsBlinkGoodJob) from this screen. Opening the list counts as seeing every friend in it (the new
/// friend badge is cleared), and tapping a row opens that friend's info screen.
/// </summary>
public class FriendListController : SceneContext
{
    public Foundation.Databinding.Model.ObservableCollection<UserFriend> FriendList = new Foundation.Databinding.Model.ObservableCollection<UserFriend>();
    public List<SortFriendController> FriendListControl = new List<SortFriendController>();

    private UserFriendService userFriendService = SF.Get<UserFriendService>();

    float swapTime = 1.5f;
    public bool isShowLevel = true;
    public bool isSorted = false;
    public bool isFading = false;
    public bool isBlink = false;
    public bool isShowGoodJob = true;
    public bool IsBlinkGoodJob = false;
    public float deltaTime = 0;

    public string myGuildId;

    public UserFriendService.FriendSortEnum preSortType = UserFriendService.FriendSortEnum.ATTRIBUTE;
    public string SortType = UserFriendService.FriendSortEnum.ATTRIBUTE.ToString();
    public List<AttributeTypeEnum> attFilterList = new List<AttributeTypeEnum>();
    public bool isFavoriteSort = false;

    private List<string> _classFilterList = new List<string>();
    private List<StatusTypeEnum> _statusFilterList = new List<StatusTypeEnum>();
    private bool isFilterAllClass = true;
    private bool _isFilterAllStatus = true;

    [SerializeField] private string _sortText = GameDefine.ATTRIBUTE_SORT_TYPE;
    private bool _isBlinkSort = false;
    private bool _isShowEmptyText = false;

    public string SortText
    {
        get { return _sortText; }
        set
        {
            _sortText = value;
            NotifyProperty("SortText", value);
        }
    }

    public List<string> classFilterList
    {
        get
        {
            return _classFilterList;
        }
        set
        {
            _classFilterList = value;
        }
    }

    public List<StatusTypeEnum> StatusFilterList
    {
        get
        {
            return _statusFilterList;
        }
        set
        {
            _statusFilterList = value;
        }
    }

    public bool IsFilterAllClass
    {
        get
        {
            return isFilterAllClass;
        }
        set
        {
            isFilterAllClass = value;
            if (isFilterAllClass)
            {
                classFilterList = new List<string>();
            }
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
            if (_isFilterAllStatus)
            {
                StatusFilterList = new List<StatusTypeEnum>();
            }
            NotifyProperty("IsFilterAllStatus", value);
        }
    }

    public bool IsBlinkSort
    {
        get { return _isBlinkSort; }
        set
        {
            _isBlinkSort = value;
            NotifyProperty("IsBlinkSort", value);
        }
    }

    public bool IsShowEmptyText
    {
        get { return _isShowEmptyText; }
        set
        {
            _isShowEmptyText = value;
            NotifyProperty("IsShowEmptyText", value);
        }
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.FRIEND;
        }
    }

    /// <summary>
    /// The guild is looked up on every opening, so a row marks friends of the guild the player is in
    /// now.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        myGuildId = string.Empty;
        AppData.UserGuild userGuild = SF.Get<GuildService>().GetMyGuildInData();
        if (userGuild != null)
        {
            myGuildId = userGuild.GuildId;
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        CheckSort();
        SortFriend();
        // Seeing the list clears the new friend badge of the friend menu.
        userFriendService.UpdateIsViewedFriend(new List<UserFriend>(FriendList));
    }

    public void OnSortClick()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SORT_FRIEND, DialogContext.CreateCallBacks(new Callback(OnConfirmSort)));
    }

    /// <summary>
    /// args[0] is the label shown on the button and args[1] the sort type; both are needed.
    /// </summary>
    public void OnConfirmSort(params object[] args)
    {
        SortText = args[0].ToString();
        SortType = args[1].ToString();
        CheckSort();
        SortFriend();
    }

    /// <summary>
    /// Chooses how each row alternates during the Update blink cycle. Stat and rarity sorts swap
    /// the level with the sorted value; last-play swaps the good-job mark; any other sort does not
    /// alternate.
    /// </summary>
    public void CheckSort()
    {
        deltaTime = 0;
        if (SortType == UserFriendService.FriendSortEnum.HP.ToString()
            || SortType == UserFriendService.FriendSortEnum.ATK.ToString()
            || SortType == UserFriendService.FriendSortEnum.DEF.ToString()
            || SortType == UserFriendService.FriendSortEnum.SPEED.ToString()
            || SortType == UserFriendService.FriendSortEnum.RARITY.ToString())
        {
            isShowLevel = false;
            isSorted = true;
            isBlink = true;

            IsBlinkGoodJob = false;
            isShowGoodJob = true;
        }
        else if (SortType == UserFriendService.FriendSortEnum.LAST_PLAY.ToString())
        {
            isShowLevel = true;
            isSorted = true;
            isBlink = false;

            IsBlinkGoodJob = true;
            isShowGoodJob = false;
        }
        else
        {
            isShowLevel = true;
            isSorted = false;
            isBlink = false;

            IsBlinkGoodJob = false;
            isShowGoodJob = true;
        }
    }

    /// <summary>
    /// Each cycle lasts swapTime seconds (1.5): after 0.5 seconds the rows flip once between the
    /// level and the sorted value, at the end the timer restarts.
    /// </summary>
    void Update()
    {
        if (Status == BaseContext.ContextStatus.SHOW && isSorted)
        {
            if (deltaTime < swapTime)
            {
                deltaTime += Time.deltaTime;

                if (deltaTime > swapTime - 1 && !isFading)
                {
                    isFading = true;
                    isShowLevel = !isShowLevel;

                    if (FriendListControl.Count > 0)
                    {
                        if (isBlink || IsBlinkGoodJob)
                        {
                            foreach (var item in FriendListControl)
                            {
                                item.CheckBlink();
                            }
                        }
                    }
                }
            }
            else
            {
                deltaTime = 0;
                isFading = false;
                isShowGoodJob = !isShowGoodJob;
            }
        }
    }

    /// <summary>
    /// The list may hand back the same row object again, so each row is stored once; a row that
    /// does not know its screen yet is pointed at this one.
    /// </summary>
    public void OnAddItem(GameObject obj)
    {
        var item = obj.GetComponentInChildren<SortFriendController>();
        if (item == null)
        {
            return;
        }
        if (item.mainController == null)
        {
            item.mainController = this;
        }
        if (!FriendListControl.Contains(item))
        {
            FriendListControl.Add(item);
        }
    }

    public void OnFriendItemClick(SortFriendController friendData)
    {
        if (friendData != null && friendData.CurFriendInfo != null)
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_FRIEND_INFO, friendData.CurFriendInfo);
        }
    }

    /// <summary>
    /// Fills FriendList in place from the service with the current sort and filters.
    /// </summary>
    public void SortFriend()
    {
        List<UserFriend> friends = userFriendService.GetAllUserFriend(preSortType, attFilterList, isFavoriteSort, classFilterList, StatusFilterList);
        FriendList.Clear();
        foreach (var item in friends)
        {
            FriendList.Add(item);
        }
        IsShowEmptyText = FriendList.Count == 0;

        // The sort button blinks whenever the sort is not the default attribute order or any
        // filter is narrowed.
        if (preSortType != UserFriendService.FriendSortEnum.ATTRIBUTE || !IsFilterAllClass || !IsFilterAllStatus || isFavoriteSort || attFilterList.Count > 0)
        {
            IsBlinkSort = true;
        }
        else
        {
            IsBlinkSort = false;
        }
    }
}
