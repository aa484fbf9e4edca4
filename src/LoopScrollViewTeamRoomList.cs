/*
 * Shows the player's teams in a three-panel carousel, with the current team in the middle panel
 * and its neighbours beside it, plus one page dot per team. Dragging and releasing calls
 * MoveScroll, which either snaps back or slides the strip with LeanTween toward one side. When the
 * slide ends, the three team views are re-parented and rotated in listTeam, CurrentTeam steps with
 * wrap-around, and UpdateDataTeam refills all three views. Team or monster changes also refresh
 * the views through the listeners registered in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class LoopScrollViewTeamRoomList : ModuleContext
{
    public RectTransform leftPanel;
    public RectTransform centerPanel;
    public RectTransform rightPanel;
    public RectTransform scroll;

    public ScrollRectThreshold scrollRect;

    public GameObject dotObj;
    public Transform rootDot;

    public List<TeamBattle> listTeam;

    public Sprite dotDefault;
    public Sprite dotHight;

    public SceneRoomListViewModel teamSelect;

    /// <summary>
    /// The x positions the strip slides to, read from the side panels in Awake before anything
    /// moves.
    /// </summary>
    public float left;
    public float right;

    public int maxUserTeam = 0;
    public List<Image> listDot = new List<Image>();

    public int CurrentTeam
    {
        get { return _currentTeam; }
        set
        {
            _currentTeam = value;
            NotifyProperty("CurrentTeam", value);
        }
    }

    private int _currentTeam;
    private TeamBattle temp;
    private TeamService teamService = SF.Get<TeamService>();

    private bool _isMove;
    /// <summary>
    /// Turns off the ScrollRect while a slide runs, so no drag can start a second slide mid-tween;
    /// UpdateDataTeam clears it at the end of each move.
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
        left = leftPanel.anchoredPosition.x;
        right = rightPanel.anchoredPosition.x;

        RegisterListener<AppData.UserTeam>(OnChangeUserTeam);
        RegisterListener<AppData.UserMonster>(OnChangeUserMonster);
    }

    public void OnChangeUserMonster(AppData.UserMonster change)
    {
        UpdateDataTeam();
    }

    public void OnChangeUserTeam(AppData.UserTeam change)
    {
        int countDotCurrent = 0;
        if (listDot != null && listDot.Count > 0)
        {
            countDotCurrent = listDot.Count;
        }

        // Adds only the dots still missing for the current team count; existing dots are reused.
        for (int i = 0; i < teamService.GetAllTeam().Count - countDotCurrent; i++)
        {
            GameObject dotPrefab = Instantiate(dotObj, Vector3.zero, this.transform.rotation);
            dotPrefab.transform.SetParent(rootDot, false);
            listDot.Add(dotPrefab.GetComponent<Image>());
        }
        maxUserTeam = teamService.GetAllTeam().Count;
        CheckDot();
        UpdateDataTeam();
    }

    public void Init(int currTeam, int maxTeam)
    {
        CurrentTeam = currTeam;
        maxUserTeam = maxTeam;

        int countDotCurrent = 0;
        if (listDot != null && listDot.Count > 0)
        {
            countDotCurrent = listDot.Count;
        }

        for (int i = 0; i < maxTeam - countDotCurrent; i++)
        {
            GameObject dotPrefab = Instantiate(dotObj, Vector3.zero, this.transform.rotation);
            dotPrefab.transform.SetParent(rootDot, false);
            listDot.Add(dotPrefab.GetComponent<Image>());
        }
        CheckDot();
        UpdateDataTeam();
    }

    /// <summary>
    /// Team ids are 1-based and wrap at both ends: with maxUserTeam 3 and CurrentTeam 1, prev 0
    /// becomes 3 and next is 2, so the views show 3, 1, 2. listTeam must already be in left,
    /// center, right order.
    /// </summary>
    public void UpdateDataTeam()
    {
        teamService.SetCurrentTeam(CurrentTeam.ToString());
        listTeam[1].UpdateData(teamService.FindById(CurrentTeam.ToString()));

        int prev = CurrentTeam - 1;
        int next = CurrentTeam + 1;
        if (prev == 0)
        {
            prev = maxUserTeam;
        }

        listTeam[0].UpdateData(teamService.FindById(prev.ToString()));
        if (next > maxUserTeam)
        {
            next = 1;
        }

        listTeam[2].UpdateData(teamService.FindById(next.ToString()));
        teamSelect.OnPageChange(CurrentTeam);

        isMove = false;
    }


    /// <summary>
    /// A release more than 10 units right of centre goes to the previous team, more than 10 left
    /// goes to the next; anything smaller slides back to centre.
    /// </summary>
    public void MoveScroll()
    {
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
        if (isMove == false)
        {
            isMove = true;
            // The team data only changes once the tween completes, in ChangeLeft.
            LeanTween.moveLocalX(scroll.gameObject, left, 0.25f).setOnComplete(() => ChangeLeft());
        }
    }

    /// <summary>
    /// Sliding left brings the right view to the centre: the old left view wraps round to the right
    /// panel, and the list is rotated so index 0 to 2 match the panels again before CurrentTeam
    /// advances.
    /// </summary>
    void ChangeLeft()
    {
        listTeam[0].transform.SetParent(rightPanel.transform, false);
        listTeam[1].transform.SetParent(leftPanel.transform, false);
        listTeam[2].transform.SetParent(centerPanel.transform, false);

        temp = listTeam[0];
        listTeam.RemoveAt(0);
        listTeam.Add(temp);

        // Puts the content back in the middle, since the views have been swapped under it.
        scrollRect.horizontalNormalizedPosition = .5f;
        listDot[CurrentTeam - 1].sprite = dotDefault;
        CurrentTeam++;

        if (CurrentTeam > maxUserTeam)
        {
            CurrentTeam = 1;
        }

        listDot[CurrentTeam - 1].sprite = dotHight;
        UpdateDataTeam();
    }

    public void MoveRight()
    {
        if (isMove == false)
        {
            isMove = true;
            LeanTween.moveLocalX(scroll.gameObject, right, 0.25f).setOnComplete(() => ChangeRight());
        }
    }

    /// <summary>
    /// Mirror of ChangeLeft: the old right view wraps to the left panel and CurrentTeam steps back,
    /// from 1 to maxUserTeam.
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

    public void MoveTo(int team)
    {
        CurrentTeam = team;
        CheckDot();
        UpdateDataTeam();
    }

    /// <summary>
    /// Highlights only the dot at CurrentTeam - 1 and resets every other dot to the default sprite.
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
}
