/*
 * Runs a looping, swipeable team picker made of three TeamBattle views sitting in left, center and
 * right panels. CurrentTeam is 1-based and wraps between 1 and maxUserTeam; UpdateDataTeam fills
 * the center view with that team and the side views with its wrapped neighbours. A swipe tweens
 * the scroll to a side. When the tween ends, ChangeLeft or ChangeRight re-parents the three views,
 * rotates listTeam so index 0, 1 and 2 again mean left, center and right, moves the highlighted
 * dot and fills the views again. CanScroll gates all movement on mission progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoopScrollViewTeamBattleMulti : ModuleContext
{
    public RectTransform leftPanel;
    public RectTransform centerPanel;
    public RectTransform rightPanel;
    public RectTransform scroll;
    public ScrollRectThreshold scrollRect;
    public GameObject dotObj;
    public Transform rootDot;
    public Sprite dotDefault;
    public Sprite dotHight;
    public float left;
    public float right;
    public int maxUserTeam;
    public List<Image> listDot = new List<Image>();
    /// <summary>
    /// Always indexed 0, 1 and 2 as left, center and right; the Change methods rotate it to keep
    /// that true.
    /// </summary>
    public List<TeamBattle> listTeam;
    TeamService teamService = SF.Get<TeamService>();
    /// <summary>
    /// 0-based, so team n is at index n - 1; with a virtual team, that team is the last entry.
    /// </summary>
    public List<AppData.UserTeam> listUserTeam = new List<AppData.UserTeam>();
    public SceneSelectTeamMultiViewModel teamSelect;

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
            NotifyProperty("BlockScroll", _blockScroll);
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
            NotifyProperty("CurrentTeam", value);
        }
    }

    TeamBattle temp;
    private bool _isMove = false;

    /// <summary>
    /// Turns the ScrollRect off while a tween runs, so dragging cannot fight the animation.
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
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // The side panels' x positions are the targets for the swipe tweens.
        left = leftPanel.anchoredPosition.x;
        right = rightPanel.anchoredPosition.x;

        RegisterListener<AppData.UserTeam>(OnChangeUserTeam);
        RegisterListener<AppData.UserMonster>(OnChangeUserMonster);
    }

    public void OnChangeUserMonster(AppData.UserMonster change)
    {
        UpdateDataTeam();
    }

    /// <summary>
    /// Rebuilds the team list from the service. Without a virtual team every dot is destroyed and
    /// rebuilt; with one, the existing dots are kept and only the missing ones are added, and extra
    /// dots are never removed.
    /// </summary>
    public void OnChangeUserTeam(AppData.UserTeam change)
    {
        maxUserTeam = teamService.GetAllTeam().Count;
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

        int numDot = 0;
        if (listDot != null && listDot.Count > 0)
        {
            numDot = listDot.Count;
        }
        for (int i = 0; i < (maxUserTeam - numDot); i++)
        {
            GameObject go = Instantiate(dotObj, Vector3.zero, transform.rotation) as GameObject;
            go.transform.SetParent(rootDot, false);
            listDot.Add(go.GetComponent<Image>());
        }

        CheckDot();
        UpdateDataTeam();
    }

    /// <summary>
    /// Overwrites the last entry, which assumes Init or OnChangeUserTeam already added a virtual
    /// team slot.
    /// </summary>
    public void SetVirtualTeam(AppData.UserTeam virtualTeam)
    {
        VirtualTeam = virtualTeam;
        listUserTeam[listUserTeam.Count - 1] = virtualTeam;
    }

    private bool IsVirtualTeam;
    public AppData.UserTeam VirtualTeam;
    /// <summary>
    /// Matches OnChangeUserTeam, except that the team count comes from maxTeam instead of the
    /// service.
    /// </summary>
    public void Init(int currTeam, int maxTeam, bool isVirtualTeam = false, AppData.UserTeam virtualTeam = null)
    {
        CurrentTeam = currTeam;
        maxUserTeam = maxTeam;
        IsVirtualTeam = isVirtualTeam;
        VirtualTeam = virtualTeam;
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

        int numDot = 0;
        if (listDot != null && listDot.Count > 0)
        {
            numDot = listDot.Count;
        }
        for (int i = 0; i < (maxUserTeam - numDot); i++)
        {
            GameObject go = Instantiate(dotObj, Vector3.zero, transform.rotation) as GameObject;
            go.transform.SetParent(rootDot, false);
            listDot.Add(go.GetComponent<Image>());
        }

        CheckDot();
        UpdateDataTeam();
    }

    public void UpdateDataTeam()
    {
        try
        {
            // Returns early until both lists are filled. Wrap example with 5 teams: CurrentTeam 1
            // gives indexLeft 0, which becomes 5, so the left view shows listUserTeam[4];
            // CurrentTeam 5 gives indexRight 6, which becomes 1, so the right view shows
            // listUserTeam[0].
            if (listTeam == null || listTeam.Count == 0 || listUserTeam == null || listUserTeam.Count == 0)
            {
                return;
            }

            listTeam[1].UpdateData(listUserTeam[CurrentTeam - 1]);

            int indexLeft = CurrentTeam - 1;
            int indexRight = CurrentTeam + 1;
            if (indexLeft == 0)
            {
                indexLeft = maxUserTeam;
            }
            listTeam[0].UpdateData(listUserTeam[indexLeft - 1]);

            if (indexRight > maxUserTeam)
            {
                indexRight = 1;
            }
            listTeam[2].UpdateData(listUserTeam[indexRight - 1]);

            teamSelect.OnPageChange(CurrentTeam);
            teamSelect.CheckTeamCondition();
            isMove = false;
        }
        catch (System.Exception e)
        {
            Logger.Log("Is not init Team Battle Multi");
            Debug.LogException(e);
            isMove = false;
        }
    }

    /// <summary>
    /// Called when a drag is released. An offset past +10 moves right to the previous team, past
    /// -10 moves left to the next team, and anything in between springs back to 0.
    /// </summary>
    public void MoveScroll()
    {
        if (!CanScroll())
        {
            return;
        }

        if (scroll.anchoredPosition.x > 10)
        {
            MoveRight();
        }
        else if (scroll.anchoredPosition.x < -10)
        {
            MoveLeft();
        }
        else
        {
            LeanTween.moveLocalX(scroll.gameObject, 0, 0.25f);
        }
    }

    public void MoveLeft()
    {
        if (!CanScroll())
        {
            return;
        }

        // A swipe is ignored while another is moving. BlockStart stays true until 0.2 seconds
        // after the views are swapped.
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
    /// In the V2 mission mode, scrolling needs BlockScroll to be off and the MISSION_VER2_5 mission
    /// to exist and be DONE. In the other mode, it is blocked only while the MISSION_1 mission
    /// exists and is not DONE, so a missing mission allows scrolling. Each branch also sets the
    /// ScrollRect's enabled state.
    /// </summary>
    public bool CanScroll()
    {
        if (VersionControl.IsApplyPushMissionV2)
        {
            if (BlockScroll == true)
            {
                scrollRect.enabled = false;
                return false;
            }

            AppData.UserMission mission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_5);
            if (mission == null || mission.StatusType != MissionStatusTypeEnum.DONE)
            {
                scrollRect.enabled = false;
                return false;
            }
        }
        else
        {
            AppData.UserMission mission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_1);
            if (mission != null && mission.StatusType != MissionStatusTypeEnum.DONE)
            {
                scrollRect.enabled = false;
                return false;
            }
        }

        scrollRect.enabled = true;
        return true;
    }

    /// <summary>
    /// After the left tween, [L, C, R] becomes [C, R, L]: the old center is the new left, the old
    /// right is the new center, and the old left goes to the right to hold the next team. The
    /// ScrollRect is set back to its middle.
    /// </summary>
    private void ChangeLeft()
    {
        listTeam[0].transform.SetParent(rightPanel.transform, false);
        listTeam[1].transform.SetParent(leftPanel.transform, false);
        listTeam[2].transform.SetParent(centerPanel.transform, false);
        temp = listTeam[0];
        listTeam.RemoveAt(0);
        listTeam.Add(temp);
        scrollRect.horizontalNormalizedPosition = 0.5f;

        listDot[CurrentTeam - 1].sprite = dotDefault;
        // Moves to the next team and wraps past maxUserTeam back to 1.
        CurrentTeam += 1;
        if (CurrentTeam > maxUserTeam)
        {
            CurrentTeam = 1;
        }
        listDot[CurrentTeam - 1].sprite = dotHight;
        UpdateDataTeam();
        StartCoroutine(DelayBlockStart());
    }

    IEnumerator DelayBlockStart()
    {
        yield return new WaitForSeconds(0.2f);
        teamSelect.BlockStart = false;
    }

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
    /// After the right tween, [L, C, R] becomes [R, L, C]: the old left becomes the center and the
    /// old right goes to the left to hold the previous team.
    /// </summary>
    private void ChangeRight()
    {
        listTeam[0].transform.SetParent(centerPanel.transform, false);
        listTeam[1].transform.SetParent(rightPanel.transform, false);
        listTeam[2].transform.SetParent(leftPanel.transform, false);
        temp = listTeam[2];
        listTeam.RemoveAt(2);
        listTeam.Insert(0, temp);
        scrollRect.horizontalNormalizedPosition = 0.5f;

        listDot[CurrentTeam - 1].sprite = dotDefault;
        // Moves to the previous team and wraps from 0 to maxUserTeam.
        CurrentTeam -= 1;
        if (CurrentTeam == 0)
        {
            CurrentTeam = maxUserTeam;
        }
        listDot[CurrentTeam - 1].sprite = dotHight;
        UpdateDataTeam();
        StartCoroutine(DelayBlockStart());
    }

    /// <summary>
    /// Jumps to a team with no tween and redraws every dot, because the old highlight may be
    /// anywhere.
    /// </summary>
    public void MoveTo(int team)
    {
        CurrentTeam = team;
        CheckDot();
        UpdateDataTeam();
    }

    public void CheckDot()
    {
        for (int i = 0; i < listDot.Count; i++)
        {
            if (i + 1 == CurrentTeam)
            {
                listDot[i].sprite = dotHight;
            }
            else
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
    /// Destroys the dot GameObjects as well as clearing the list.
    /// </summary>
    void ClearListDot()
    {
        if (listDot != null && listDot.Count > 0)
        {
            foreach (var v in listDot)
            {
                Destroy(v.gameObject);
            }
            listDot.Clear();
        }
    }
}
