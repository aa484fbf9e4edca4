/*
 * Runs a looping carousel of three TeamBattle panels with a row of page dots. The centre panel
 * shows team CurrentTeam and the side panels show its wrapped neighbours. Teams are fetched from
 * TeamService by id, so CurrentTeam is also the team id and runs from 1 to maxUserTeam. MoveScroll
 * or a click handler tweens the scroll content sideways; ChangeLeft or ChangeRight then rotates
 * the panels between parents, steps CurrentTeam, updates the dots and refills the panels through
 * UpdateDataTeam. During a move, scrolling is disabled and teamSelect.BlockStart is set, and
 * BlockStart is cleared 0.2 s after the refill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AppData;
using Foundation.Databinding;

using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LoopScrollViewGachi : ModuleContext
{
    public RectTransform leftPanel;
    public RectTransform centerPanel;
    public RectTransform rightPanel;
    public RectTransform scroll;
    public ScrollRect scrollRect;
    public GameObject dotObj;
    public Transform rootDot;

    /// <summary>
    /// Ordered by screen position, left, centre, right. ChangeLeft and ChangeRight rotate the list
    /// so that after each move index 1 is the panel parented to the centre.
    /// </summary>
    public List<TeamBattle> listTeam;

    public Sprite dotDefault;
    public Sprite dotHight;

    /// <summary>
    /// Target x positions for the content in MoveLeft and MoveRight, taken in Awake from the side
    /// panels' anchored positions.
    /// </summary>
    public float left;
    public float right;


    private int _currentTeam;

    public int CurrentTeam
    {
        get { return _currentTeam; }
        set
        {
            _currentTeam = value;
            NotifyProperty("CurrentTeam", value);
        }
    }

    protected TeamService teamService = SF.Get<TeamService>();

    public List<Image> listDot = new List<Image>();

    public int maxUserTeam;

    /// <summary>
    /// Write-only. True disables the ScrollRect so the user can't drag during a tween, and
    /// UpdateDataTeam sets it back to false.
    /// </summary>
    protected bool isMove
    {
        set { scrollRect.enabled = !value; }
    }

    protected override void Awake()
    {
        base.Awake();
        left = leftPanel.anchoredPosition.x;
        right = rightPanel.anchoredPosition.x;
        // Team and monster changes both refill the panels; team changes also resize the dot row.
        this.RegisterListener<UserTeam>(OnChangeUserTeam);
        this.RegisterListener<UserMonster>(OnChangeUserMonster);
    }

    public void OnChangeUserMonster(UserMonster change)
    {
        UpdateDataTeam();
    }

    public virtual void OnChangeUserTeam(UserTeam change)
    {
        int dotNumberExisting = 0;
        if (listDot != null && listDot.Count > 0)
        {
            dotNumberExisting = listDot.Count;
        }

        // Dots are added here for new teams; surplus dots left after teams are deleted are
        // removed once maxUserTeam is updated below.
        for (int i = 0; i < (teamService.GetAllTeam().Count - dotNumberExisting); i++)
        {
            GameObject dotClone = Instantiate(dotObj, Vector3.zero, transform.rotation);
            dotClone.transform.SetParent(rootDot, false);
            listDot.Add(dotClone.GetComponent<Image>());
        }

        maxUserTeam = teamService.GetAllTeam().Count;

        RemoveSurplusDots();

        // Runs after trimming so the highlight lands on the CurrentTeam that RemoveSurplusDots may
        // have clamped.
        CheckDot();

        UpdateDataTeam();
    }

    /// <summary>
    /// Removes the dots past maxUserTeam, left after teams are deleted, and keeps CurrentTeam
    /// within maxUserTeam.
    /// </summary>
    protected void RemoveSurplusDots()
    {
        // Example: with 5 dots and maxUserTeam 3, dots 5 and 4 are destroyed and CurrentTeam 5
        // becomes 3. A null entry is still removed from the list.
        while (listDot.Count > maxUserTeam)
        {
            Image surplusDot = listDot[listDot.Count - 1];
            listDot.RemoveAt(listDot.Count - 1);
            if (surplusDot != null)
            {
                Destroy(surplusDot.gameObject);
            }
        }

        if (CurrentTeam > maxUserTeam)
        {
            CurrentTeam = maxUserTeam;
        }
    }

    private TeamBattle temp;

    public SceneGachiViewModel teamSelect;

    /// <summary>
    /// Existing dots are reused and only the shortfall is cloned: maxTeam 5 with 2 dots adds 3.
    /// </summary>
    public virtual void Init(int currTeam, int maxTeam)
    {
        CurrentTeam = currTeam;
        maxUserTeam = maxTeam;

        int dotNumberExisting = 0;
        if (listDot != null && listDot.Count > 0)
        {
            dotNumberExisting = listDot.Count;
        }

        for (int i = 0; i < (maxTeam - dotNumberExisting); i++)
        {
            GameObject dotClone = Instantiate(dotObj, Vector3.zero, transform.rotation);
            dotClone.transform.SetParent(rootDot, false);
            listDot.Add(dotClone.GetComponent<Image>());
        }

        CheckDot();
        UpdateDataTeam();
    }

    public virtual void UpdateDataTeam()
    {
        // The team id is CurrentTeam as a string, and the neighbours wrap: with maxUserTeam 4,
        // CurrentTeam 1 shows team 4 on the left and team 2 on the right.
        listTeam[1].UpdateData(teamService.FindById(CurrentTeam.ToString()));

        int leftPanelTeam = CurrentTeam - 1;
        int rightPanelTeam = CurrentTeam + 1;

        if (leftPanelTeam == 0)
        {
            leftPanelTeam = maxUserTeam;
        }

        listTeam[0].UpdateData(teamService.FindById(leftPanelTeam.ToString()));


        if (rightPanelTeam > maxUserTeam)
        {
            rightPanelTeam = 1;
        }

        listTeam[2].UpdateData(teamService.FindById(rightPanelTeam.ToString()));

        teamSelect.OnPageChange(CurrentTeam);

        // Each refill starts its own delay, so BlockStart is cleared 0.2 s after every refill,
        // including refills not started by a move.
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
        // Within 10 units of the centre the content eases back to 0. Past that, the move completes
        // in the drag direction: positive x moves right, which steps to the previous team.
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

    /// <summary>
    /// Real time of the last accepted arrow click, shared by both directions.
    /// </summary>
    public float timeToNextTurn;

    public void MoveLeft()
    {
        isMove = true;
        teamSelect.BlockStart = true;
        LeanTween.moveLocalX(scroll.gameObject, left, 0.25f).setOnComplete(ChangeLeft);
    }

    public void MoveLeftClick()
    {
        // Clicks within 0.3 s of the last accepted one are ignored. Real time keeps this
        // independent of the time scale, and the tween itself lasts 0.25 s.
        if (Time.realtimeSinceStartup - timeToNextTurn > 0.3f)
        {
            MoveLeft();
            timeToNextTurn = Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// Tween callback: the old right panel becomes the centre, the centre goes left and the old
    /// left wraps to the right. Example with 3 teams: CurrentTeam 3 steps to 1, so dot 3 returns to
    /// default and dot 1 is highlighted.
    /// </summary>
    private void ChangeLeft()
    {
        listTeam[0].transform.SetParent(rightPanel.transform, false);
        listTeam[1].transform.SetParent(leftPanel.transform, false);
        listTeam[2].transform.SetParent(centerPanel.transform, false);

        temp = listTeam[0];
        listTeam.RemoveAt(0);
        listTeam.Add(temp);

        // Puts the ScrollRect back in the middle so the content is centred again after the panels
        // are reparented.
        scrollRect.horizontalNormalizedPosition = 0.5f;

        listDot[CurrentTeam - 1].sprite = dotDefault;
        CurrentTeam += 1;
        if (CurrentTeam > maxUserTeam)
            CurrentTeam = 1;
        listDot[CurrentTeam - 1].sprite = dotHight;
        UpdateDataTeam();
    }

    public void MoveRight()
    {
        isMove = true;
        teamSelect.BlockStart = true;
        LeanTween.moveLocalX(scroll.gameObject, right, 0.25f).setOnComplete(ChangeRight);
    }

    public void MoveRightClick()
    {
        if (Time.realtimeSinceStartup - timeToNextTurn > 0.3f)
        {
            MoveRight();
            timeToNextTurn = Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// Mirror of ChangeLeft: the old left becomes the centre, the centre goes right and the right
    /// wraps to the left, while CurrentTeam steps down, with 1 wrapping to maxUserTeam.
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
        CurrentTeam -= 1;
        if (CurrentTeam == 0)
            CurrentTeam = maxUserTeam;
        listDot[CurrentTeam - 1].sprite = dotHight;
        UpdateDataTeam();
    }

    /// <summary>
    /// Jumps with no animation and redraws every dot, because the previous highlight may be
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

    /// <summary>
    /// Drops the sprite and dot references before the base cleanup; listDot keeps its length with
    /// null entries.
    /// </summary>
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
    /// Empty here; LoopScrollViewGachiTraining overrides it to refresh its virtual team.
    /// </summary>
    public virtual void updateAutoTeam()
    {
        
    }
}
