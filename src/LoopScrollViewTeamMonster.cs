/*
 * Runs a looping carousel of three TeamControl views in which the center shows the 1-based
 * CurrentTeam and the sides show its wrapped neighbours. Init and every UserTeam change reload the
 * teams from TeamService, clamp CurrentTeam and resize the dot row to the team count. A swipe
 * first loads the incoming side view and tweens the content. It then rotates the views, steps
 * CurrentTeam and refreshes the total-team binding, the edit view and the dots. Each CurrentTeam
 * assignment also rebuilds TeamName from a format string.
 */
using Foundation.Databinding.View;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using AppData;

public class LoopScrollViewTeamMonster : ModuleContext
{
    public RectTransform leftPanel;
    //To store the left selectable object to move
    public RectTransform centerPanel;
    //To store the center selectable object to move
    public RectTransform rightPanel;
    //To store the right selectable object to move
    public RectTransform scroll;
    public ScrollRectThreshold scrollRect;
    //Scroll left or right threshold value
    public float left, right;
    public List<TeamControl> listTeam;
    public GameObject dotObj;
    public Transform rootDot;
    public BindingContext totalTeam;
    public EditTeamViewModel editTeamView;
    public Sprite dotDefault;
    public Sprite dotHight;

    private TeamControl temp;
    // To code the animation swipe smooth
    private bool _isMove;
    /// <summary>
    /// Under the V2 flag scrollRect is switched only when the active mission exists and is done;
    /// otherwise it is left as it was.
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
            if(VersionControl.IsApplyPushMissionV2)
            {
                UserMission mission = SF.Get<MissionService>().GetUserMissionActive(GameDefine.MISSION_VER2_5);
                if (mission != null && mission.StatusType == MissionStatusTypeEnum.DONE)
                {
                    scrollRect.enabled = !value;
                }
            }
            else
            {
                scrollRect.enabled = !value;
            }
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
            // TeamName follows every CurrentTeam change, including wraps and the clamp in
            // GetDataTeam.
            TeamName = string.Format(GameDefine.CURRENT_TEAM, value);
        }
    }

    private string _teamName;
    public string TeamName
    {
        get
        {
            return _teamName;
        }
        set
        {
            _teamName = value;
            NotifyProperty(nameof(TeamName), _teamName);
        }
    }

    private void Start()
    {
        left = leftPanel.anchoredPosition.x;
        right = rightPanel.anchoredPosition.x;

        RegisterListener<UserTeam>(change => {
            GetDataTeam();
        });
    }

    /// <summary>
    /// maxTeam is not used; the team count always comes from TeamService.
    /// </summary>
    public void Init(int currTeam, int maxTeam)
    {
        CurrentTeam = currTeam;
        GetDataTeam();
    }
    void GetDataTeam()
    {
        listUserTeam = SF.Get<TeamService>().GetAllTeam();
        // Clamps to the list size, so CurrentTeam 5 with 3 teams becomes 3.
        if (CurrentTeam > listUserTeam.Count)
        {
            CurrentTeam = listUserTeam.Count;
        }

        InitDot();
        UpdateDataTeam();
    }

    void InitDot()
    {
        var dotCount = 0;
        if (listDot != null && listDot.Count > 0)
        {
            dotCount = listDot.Count;
        }

        // Dots are added for new teams; surplus dots are removed when the team list shrinks.
        if (listUserTeam.Count == dotCount) return;

        for (var i = 0; i < listUserTeam.Count - dotCount; i++)
        {
            GameObject dot = Instantiate(dotObj, Vector3.zero, transform.rotation);
            dot.transform.SetParent(rootDot, false);
            listDot.Add(dot.GetComponent<Image>());
        }

        // Trims from the end, so 5 dots for 3 teams destroys the last two.
        while (listDot.Count > listUserTeam.Count)
        {
            Image surplusDot = listDot[listDot.Count - 1];
            listDot.RemoveAt(listDot.Count - 1);
            if (surplusDot != null)
            {
                Destroy(surplusDot.gameObject);
            }
        }
    }

    private List<UserTeam> listUserTeam = new List<UserTeam>();
    public List<Image> listDot = new List<Image>();

    public void UpdateDataTeam()
    {
        StartCoroutine(UpdateDataTeamAction());
    }

    /// <summary>
    /// The center view is filled at once, then the left and right views one frame apart, and
    /// UpdateTotalTeam runs a frame later.
    /// </summary>
    IEnumerator UpdateDataTeamAction()
    {
        //initialization all other cell
        listTeam[1].UpdateData(listUserTeam[CurrentTeam - 1], false);
        yield return null;
        listTeam[0].UpdateData(listUserTeam[GetLeftTeam() - 1], false);
        yield return null;
        listTeam[2].UpdateData(listUserTeam[GetRightTeam() - 1], false);
        yield return null;
        UpdateTotalTeam();
        yield return null;
    }

    void UpdateTotalTeam()
    {
        if (totalTeam != null)
        {
            totalTeam.DataInstance = null;
            totalTeam.DataInstance = listUserTeam[CurrentTeam - 1];
        }

        if (editTeamView != null)
        {
            editTeamView.OnChangeView();
        }

        CheckDot();
        // Ending the move here re-enables swipes after either a full refresh or a
        // ChangeLeft/ChangeRight.
        isMove = false;
    }

    public void MoveScroll()
    {
        // Positive offsets beyond 10 step back via MoveRight, negative ones beyond -10 step
        // forward, and smaller ones tween back to 0. There is no mission check on this path.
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
        if (!isMove)
        {
            isMove = true;
            // The right view becomes the center after ChangeLeft, so it gets the next team before
            // the tween. The view that rotates into the right slot keeps its old team until the
            // next MoveLeft reloads it.
            listTeam[2].UpdateData(listUserTeam[GetRightTeam() - 1], false);
            LeanTween.moveLocalX(scroll.gameObject, left, 0.25f).setOnComplete(ChangeLeft);
        }
    }

    /// <summary>
    /// Views [A,B,C] become [B,C,A] across left, center and right. CurrentTeam advances, wrapping
    /// past the last team to 1, and only UpdateTotalTeam runs, not a full data refresh.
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

        CurrentTeam++;
        if (CurrentTeam > listUserTeam.Count)
        {
            CurrentTeam = 1;
        }

        UpdateTotalTeam();
    }

    // Move and swipe items to the right
    public void MoveRight()
    {
        if (!isMove)
        {
            isMove = true;
            // Preloads the left view with the previous team, since that view becomes the center
            // after ChangeRight.
            listTeam[0].UpdateData(listUserTeam[GetLeftTeam() - 1], false);
            LeanTween.moveLocalX(scroll.gameObject, right, 0.25f).setOnComplete(ChangeRight);
        }
    }

    /// <summary>
    /// Mirror of ChangeLeft: views [A,B,C] become [C,A,B] and CurrentTeam steps back, wrapping 1 to
    /// the team count.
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

        CurrentTeam--;

        if (CurrentTeam == 0)
        {
            CurrentTeam = listUserTeam.Count;
        }

        UpdateTotalTeam();
    }

    /// <summary>
    /// There is no clamp here, so team must be between 1 and the team count.
    /// </summary>
    public void MoveTo(int team)
    {
        CurrentTeam = team;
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

    /// <summary>
    /// With 4 teams, team 1 gives 4 and team 3 gives 2; an empty list gives 1.
    /// </summary>
    public int GetLeftTeam()
    {
        var currentTeam = CurrentTeam - 1;
        if (currentTeam == 0)
        {
            currentTeam = listUserTeam.Count == 0 ? 1 : listUserTeam.Count;
        }
        return currentTeam;
    }

    /// <summary>
    /// With 4 teams, team 4 wraps to 1 and team 2 gives 3.
    /// </summary>
    public int GetRightTeam()
    {
        var currentTeam = CurrentTeam + 1;
        if (currentTeam > listUserTeam.Count)
        {
            currentTeam = 1;
        }
        return currentTeam;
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
