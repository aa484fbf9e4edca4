/*
 * Drives a looping carousel of three TeamBattle views under the left, center and right panels,
 * showing the teams before, at and after the 1-based CurrentTeam, with wrap at both ends. Init or
 * a UserTeam change loads the teams from TeamService, appends the optional virtual team last, and
 * tops up one dot per team. A swipe tweens the scroll content to one side, then re-parents and
 * rotates the three views and steps CurrentTeam. The views' data is then refreshed over several
 * frames. Scrolling is gated by mission state and BlockScroll, and teamSelect hears of each page
 * change.
 */
using Foundation.Databinding.View;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using AppData;

public class LoopScrollViewTeamBattle : ModuleContext
{
    public RectTransform leftPanel;
    //To store the left selectable object to move
    public RectTransform centerPanel;
    //To store the center selectable object to move
    public RectTransform rightPanel;
    //To store the right selectable object to move
    public RectTransform scroll;

    public ScrollRectThreshold scrollRect;

    public Sprite dotDefault;
    public Sprite dotHight;

    public SceneSelectTeamViewModel teamSelect;
    //Scroll left or right threshold value
    public float left, right;
    public List<TeamBattle> listTeam;
    public GameObject dotObj;
    public Transform rootDot;

    private TeamService teamService = SF.Get<TeamService>();
    public List<UserTeam> listUserTeam = new List<UserTeam>();
    public List<Image> listDot = new List<Image>();
    //To store the number of buttons need to change
    public int maxUserTeam;

    [SerializeField]
    private bool _blockScroll = false;
    public bool BlockScroll
    {
        get
        {
            return _blockScroll;
        }
        set
        {
            _blockScroll = value;
            NotifyProperty(nameof(BlockScroll), _blockScroll);
        }
    }

    private int _currentTeam;
    public int CurrentTeam
    {
        get
        {
            return _currentTeam;
        }
        set
        {
            _currentTeam = value;
            NotifyProperty(nameof(CurrentTeam), value);
        }
    }

    private TeamBattle temp;
    // To code the animation swipe smooth
    private bool _isMove;
    /// <summary>
    /// True from the start of a swipe until the data refresh ends it. The setter disables
    /// scrollRect for that time, and the mission checks after it can keep scrollRect disabled even
    /// once the move is over.
    /// </summary>
    private bool isMove
    {
        get
        {
            return _isMove;
        }
        set
        {
            _isMove = value;
            scrollRect.enabled = !value;
            // Under the V2 flag a missing mission counts as unfinished, while the other branch
            // blocks only when a mission exists and is not done.
            if (VersionControl.IsApplyPushMissionV2)
            {
                UserMission mission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_5);
                if (mission == null || mission.StatusType != MissionStatusTypeEnum.DONE)
                {
                    scrollRect.enabled = false;
                }
            }
            else
            {
                UserMission mission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_1);
                if (mission != null && mission.StatusType != MissionStatusTypeEnum.DONE)
                {
                    scrollRect.enabled = false;
                }
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        left = leftPanel.anchoredPosition.x;
        right = rightPanel.anchoredPosition.x;

        // A monster change only refreshes the cards, while a team change also recounts teams and
        // dots.
        RegisterListener<UserTeam>(OnChangeUserTeam);
        RegisterListener<UserMonster>(OnChangeUserMonster);
    }

    public void OnChangeUserMonster(UserMonster change)
    {
        UpdateDataTeam();
    }

    public void OnChangeUserTeam(UserTeam change)
    {
        // Here the page count comes from the service list, whereas Init takes it from its maxTeam
        // argument.
        maxUserTeam = teamService.GetAllTeam().Count;
        listUserTeam = teamService.GetAllTeam();
        // Dots are destroyed only when there is no virtual team. With one, existing dots are kept
        // and only the shortfall is instantiated, so 4 pages with 4 dots creates none.
        if (IsVirtualTeam)
        {
            maxUserTeam++;
            listUserTeam.Add(VirtualTeam);
        }
        else
        {
            ClearListDot();
        }
        var  dotCount = 0;
        if(listDot != null && listDot.Count > 0)
        {
            dotCount = listDot.Count;
        }

        for (var i = 0; i < maxUserTeam - dotCount; i++)
        {
            GameObject dot = Instantiate(dotObj, Vector3.zero, transform.rotation);
            dot.transform.SetParent(rootDot, false);
            listDot.Add(dot.GetComponent<Image>());
        }
        CheckDot();
        UpdateDataTeam();
    }

    /// <summary>
    /// Overwrites the last entry, which is the slot Init or OnChangeUserTeam appended for the
    /// virtual team. It needs a non-empty listUserTeam and does not refresh the cards.
    /// </summary>
    public void SetVirtualTeam(UserTeam virtualTeam)
    {
        VirtualTeam = virtualTeam;
        listUserTeam[listUserTeam.Count - 1] = virtualTeam;
    }


    private bool IsVirtualTeam;
    public UserTeam VirtualTeam = null;
    /// <summary>
    /// Must run before any swipe or refresh, since those index listUserTeam and listDot by
    /// CurrentTeam - 1. currTeam is 1-based.
    /// </summary>
    public void Init(int currTeam, int maxTeam, bool isVirtualTeam = false, UserTeam virtualTeam = null)
    {
        maxUserTeam = maxTeam;
        IsVirtualTeam = isVirtualTeam;
        VirtualTeam = virtualTeam;
        CurrentTeam = currTeam;
        listUserTeam = teamService.GetAllTeam();
        if (IsVirtualTeam)
        {
            maxUserTeam++;
            listUserTeam.Add(VirtualTeam);
        }
        else
        {
            ClearListDot();
        }
        var dotCount = 0;
        if (listDot != null && listDot.Count > 0)
        {
            dotCount = listDot.Count;
        }

        for (var i = 0; i < maxUserTeam - dotCount; i++)
        {
            GameObject dot = Instantiate(dotObj, Vector3.zero, transform.rotation);
            dot.transform.SetParent(rootDot, false);
            listDot.Add(dot.GetComponent<Image>());
        }
        CheckDot();

        UpdateDataTeam();
    }

    public void UpdateDataTeam()
    {
        StartCoroutine(UpdateDataTeamInternal());
    }

    IEnumerator UpdateDataTeamInternal()
    {
        // Each card update waits one frame, so the three UpdateData calls land on three separate
        // frames.
        yield return null;
        listTeam[1].UpdateData(listUserTeam[CurrentTeam - 1]);
        int leftTeam = CurrentTeam - 1;
        int rightTeam = CurrentTeam + 1;

        // Neighbours wrap. With 3 pages, team 1 gets left 3 and right 2, and team 3 gets left 2
        // and right 1.
        if (leftTeam == 0)
        {
            leftTeam = maxUserTeam;
        }

        yield return null;
        listTeam[0].UpdateData(listUserTeam[leftTeam - 1]);

        if (rightTeam > maxUserTeam)
        {
            rightTeam = 1;
        }
        yield return null;
        listTeam[2].UpdateData(listUserTeam[rightTeam - 1]);

        // teamSelect learns the new page only after all three cards hold their data.
        teamSelect.OnPageChange(CurrentTeam);
        teamSelect.CheckTeamCondition();

        StartCoroutine(DelayBlockStart());

        // Clearing isMove here releases the swipe lock, so no new swipe starts before this refresh
        // has run.
        isMove = false;
    }

    /// <summary>
    /// BlockStart, set when a swipe begins, stays on until 0.2 seconds after the cards are
    /// refreshed.
    /// </summary>
    IEnumerator DelayBlockStart()
    {
        yield return new WaitForSeconds(0.2f);
        teamSelect.BlockStart = false;
    }

    public void MoveScroll()
    {
        if(!CanScroll())
        {
            return;
        }

        // A drag past 10 picks a direction. A positive x steps to the previous team via MoveRight,
        // a negative x steps to the next team, and anything from -10 to 10 tweens back to 0.
        if (scroll.anchoredPosition.x > 10f)
        {
            MoveRight();
        }
        else
        if (scroll.anchoredPosition.x < -10f)
        {
            MoveLeft();
        }
        else
        {
            LeanTween.moveLocalX(scroll.gameObject, 0f, 0.25f);
        }
    }

    // Move and swipe items to the left
    public void MoveLeft()
    {
        if(!CanScroll())
        {
            return;
        }

        // Ignored during a move and when horizontal scrolling is off. The tween to left finishes
        // in ChangeLeft.
        if (!isMove)
        {
            if (scrollRect.horizontal)
            {
                isMove = true;
                teamSelect.BlockStart = true;
                LeanTween.moveLocalX(scroll.gameObject, left, 0.25f).setOnComplete(ChangeLeft);
            }
        }
    }

    /// <summary>
    /// The old center view goes to the left panel, the old right view to the center and the old
    /// left view to the right. The list is then rotated so that indexes 0, 1, 2 match left, center,
    /// right again: views [A,B,C] become [B,C,A].
    /// </summary>
    void ChangeLeft()
    {
        listTeam[0].transform.SetParent(rightPanel.transform, false);
        listTeam[1].transform.SetParent(leftPanel.transform, false);
        listTeam[2].transform.SetParent(centerPanel.transform, false);

        temp = listTeam[0];
        listTeam.RemoveAt(0);
        listTeam.Add(temp);

        scrollRect.horizontalNormalizedPosition = .5f;

        listDot[CurrentTeam - 1].sprite = dotDefault;
        // Advances to the next team, wrapping 3 of 3 back to 1, and moves the dot highlight with
        // it.
        CurrentTeam++;
        if (CurrentTeam > maxUserTeam)
        {
            CurrentTeam = 1;
        }
        listDot[CurrentTeam - 1].sprite = dotHight;

        UpdateDataTeam();
    }

    /// <summary>
    /// Besides returning the answer, this sets scrollRect.enabled to match, so a false result also
    /// stops dragging. Under V2, BlockScroll or a missing or unfinished mission blocks; otherwise
    /// only an existing unfinished mission does.
    /// </summary>
    public bool CanScroll()
    {
        if (VersionControl.IsApplyPushMissionV2)
        {
            if (BlockScroll)
            {
                scrollRect.enabled = false;
                return false;
            }

            UserMission mission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_5);
            if(mission == null || mission.StatusType != MissionStatusTypeEnum.DONE)
            {
                scrollRect.enabled = false;
                return false;
            }
        }
        else
        {
            UserMission mission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_1);
            if (mission != null && mission.StatusType != MissionStatusTypeEnum.DONE)
            {
                scrollRect.enabled = false;
                return false;
            }
        }

        scrollRect.enabled = true;
        return true;
    }

    // Move and swipe items to the right
    public void MoveRight()
    {
        if (!CanScroll())
        {
            return;
        }

        if (!isMove)
        {
            if (scrollRect.horizontal)
            {
                isMove = true;
                teamSelect.BlockStart = true;
                LeanTween.moveLocalX(scroll.gameObject, right, 0.25f).setOnComplete(ChangeRight);
            }
        }
    }

    /// <summary>
    /// Mirror of ChangeLeft: views [A,B,C] become [C,A,B] with the old left view centered, and
    /// CurrentTeam steps back, wrapping 1 to maxUserTeam.
    /// </summary>
    void ChangeRight()
    {
        listTeam[0].transform.SetParent(centerPanel.transform, false);
        listTeam[1].transform.SetParent(rightPanel.transform, false);
        listTeam[2].transform.SetParent(leftPanel.transform, false);

        temp = listTeam[2];
        listTeam.RemoveAt(2);
        listTeam.Insert(0, temp);

        scrollRect.horizontalNormalizedPosition = .5f;

        listDot[CurrentTeam - 1].sprite = dotDefault;
        CurrentTeam--;

        if (CurrentTeam == 0)
        {
            CurrentTeam = maxUserTeam;
        }

        listDot[CurrentTeam - 1].sprite = dotHight;

        UpdateDataTeam();
    }

    /// <summary>
    /// Jumps without animation. team is 1-based and must lie within the team and dot lists.
    /// </summary>
    public void MoveTo(int team)
    {
        CurrentTeam = team;
        CheckDot();
        UpdateDataTeam();
    }

    /// <summary>
    /// Highlights the dot at CurrentTeam - 1 and resets any other dot that is not already default.
    /// </summary>
    public void CheckDot()
    {
        for (int i = 0; i < listDot.Count; i++)
        {
            if (i + 1 == CurrentTeam)
            {
                listDot[i].sprite = dotHight;
            }
            else
            if(listDot[i].sprite != dotDefault)
            {
                listDot[i].sprite = dotDefault;
            }
        }
    }

    protected override void OnDestroy()
    {
        dotDefault = null;
        dotHight = null;

        for (int i = 0; i < listDot.Count; i++)
        {
            listDot[i] = null;
        }

        base.OnDestroy();
    }

    /// <summary>
    /// Destroys each dot's game object and empties the list, so the following loop recreates every
    /// dot.
    /// </summary>
    void ClearListDot()
    {
        if(listDot != null && listDot.Count > 0)
        {
            foreach(var item in listDot)
            {
                Destroy(item.gameObject);
            }

            listDot.Clear();
        }
    }
}
