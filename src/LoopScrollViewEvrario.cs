/*
 * Shows the user's teams as an endless three-panel carousel, with one TeamBattle view in the
 * centre panel, the previous and next teams on either side, and one page dot per team. When a drag
 * ends, MoveScroll reads how far the scroll content was pulled and calls MoveLeft or MoveRight.
 * That method tweens the content toward a side panel. When the tween completes, the callback
 * reparents the three views, rotates listTeam, steps CurrentTeam with wrap-around and calls
 * UpdateDataTeam. UpdateDataTeam refills all three views from TeamService, reports the page to
 * teamSelect and lets the user drag again. Init or a team change event must have set up
 * maxUserTeam and the dots before any move, because moves index listDot with CurrentTeam - 1.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class LoopScrollViewEvrario : ModuleContext
{
    /// <summary>
    /// These are fixed slots for the left, centre and right views; the TeamBattle views move
    /// between them while the panels stay where they are.
    /// </summary>
    public RectTransform leftPanel;
    public RectTransform centerPanel;
    public RectTransform rightPanel;
    public RectTransform scroll;

    public ScrollRect scrollRect;
    
    public GameObject dotObj;
    public Transform rootDot;

    /// <summary>
    /// Expected in left, centre, right order. Index 0 holds the previous team, 1 the current team
    /// and 2 the next team, which is the order UpdateDataTeam fills. ChangeLeft and ChangeRight
    /// restore this order after each swap.
    /// </summary>
    public List<TeamBattle> listTeam;

    public Sprite dotDefault;
    public Sprite dotHight;

    public SceneEvrarioViewModel teamSelect;

    /// <summary>
    /// These are the tween targets for scroll, copied in Awake from the anchored x of leftPanel and
    /// rightPanel.
    /// </summary>
    public float left;
    public float right;

    public int maxUserTeam = 0;
    /// <summary>
    /// Dot i stands for team i + 1, so CurrentTeam - 1 is the index of the highlighted dot. This
    /// class only ever adds dots, never removes them.
    /// </summary>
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

    /// <summary>
    /// This is a write-only flag. Setting it to true disables scrollRect so no drag can start while
    /// a tween and panel swap are running. UpdateDataTeam sets it back to false.
    /// </summary>
    private bool isMove
    {
        set
        {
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
        // Only the shortfall is created. With 2 dots and 4 teams the loop runs twice; with more
        // dots than teams the bound is negative, so nothing is added and the extra dots stay.
        int countDotCurrent = 0;
        if (listDot != null && listDot.Count > 0)
        {
            countDotCurrent = listDot.Count;
        }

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

    /// <summary>
    /// Team ids are 1-based, so currTeam should lie in 1..maxTeam.
    /// </summary>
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

    public void UpdateDataTeam()
    {
        // Team ids are looked up as strings. The neighbours wrap around: with maxUserTeam 3, team
        // 1 shows 3 on the left and 2 on the right, and team 3 shows 2 and 1.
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

        // MoveLeft and MoveRight set BlockStart. It is cleared 0.2 s later, while dragging is
        // re-enabled at once. Init, events and MoveTo also reach this point, and each call
        // schedules its own clear.
        StartCoroutine(DelayBlockStart());
        isMove = false;
    }

    IEnumerator DelayBlockStart()
    {
        yield return new WaitForSeconds(0.2f);
        teamSelect.BlockStart = false;
    }

    public void MoveScroll()
    {
        // A pull of more than 10 units to the right goes to the previous team through MoveRight,
        // and more than 10 to the left goes to the next team through MoveLeft. Within that band
        // the content tweens back to x = 0.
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
        isMove = true;
        teamSelect.BlockStart = true;
        // The panel swap and team change wait until the 0.25 s tween completes.
        LeanTween.moveLocalX(scroll.gameObject, left, 0.25f).setOnComplete(() => ChangeLeft());
    }

    void ChangeLeft()
    {
        // The old left view wraps round to the right, the centre view goes left and the old right
        // view becomes the centre. Moving the first entry to the end then restores left, centre,
        // right order.
        listTeam[0].transform.SetParent(rightPanel.transform, false);
        listTeam[1].transform.SetParent(leftPanel.transform, false);
        listTeam[2].transform.SetParent(centerPanel.transform, false);

        temp = listTeam[0];
        listTeam.RemoveAt(0);
        listTeam.Add(temp);

        // Recentres the scroll view under the rearranged panels.
        scrollRect.horizontalNormalizedPosition = .5f;
        // The old dot is cleared before stepping forward. Stepping past maxUserTeam wraps to 1, so
        // team 3 of 3 becomes 1.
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
        isMove = true;
        teamSelect.BlockStart = true;
        LeanTween.moveLocalX(scroll.gameObject, right, 0.25f).setOnComplete(() => ChangeRight());
    }

    void ChangeRight()
    {
        // Mirror of ChangeLeft. The old left view becomes the centre, the centre goes right and
        // the old right view wraps to the left, then the last entry moves to the front of the
        // list.
        listTeam[0].transform.SetParent(centerPanel.transform, false);
        listTeam[1].transform.SetParent(rightPanel.transform, false);
        listTeam[2].transform.SetParent(leftPanel.transform, false);

        temp = listTeam[2];
        listTeam.RemoveAt(2);
        listTeam.Insert(0, temp);
        scrollRect.horizontalNormalizedPosition = .5f;

        listDot[CurrentTeam - 1].sprite = dotDefault;
        // Stepping below 1 wraps to maxUserTeam, so team 1 of 3 becomes 3.
        CurrentTeam--;

        if (CurrentTeam == 0)
        {
            CurrentTeam = maxUserTeam;
        }

        listDot[CurrentTeam - 1].sprite = dotHight;
        UpdateDataTeam();
    }

    /// <summary>
    /// Jumps straight to a team with no tween or panel swap; only the contents of the three views
    /// and the dots change.
    /// </summary>
    public void MoveTo(int team)
    {
        CurrentTeam = team;
        CheckDot();
        UpdateDataTeam();
    }

    public void CheckDot()
    {
        // Exactly one dot is highlighted when CurrentTeam lies in 1..listDot.Count; otherwise
        // every dot shows the default sprite.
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
        // Drops the sprite and dot image references before the base teardown.
        dotDefault = null;
        dotHight = null;
        for (int i = 0; i < listDot.Count; i++)
        {
            listDot[i] = null;
        }
        base.OnDestroy();
    }
}
