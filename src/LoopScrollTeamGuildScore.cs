/*
 * Feeds a carousel of three TeamBattle controls from a list of teams. Init stores the list and the
 * selected index. The base LoopScroll's left and right moves rotate the controls and call
 * UpdateIndex with the team count. UpdateDataItem then writes each team into its control.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoopScrollTeamGuildScore : LoopScroll
{
    /// <summary>
    /// Guards the one-time gathering of the controls on the first Init.
    /// </summary>
    private bool init;
    public List<TeamBattle> listItemTeamBattle = new List<TeamBattle>();
    public List<AppData.UserTeam> listUserTeam = new List<AppData.UserTeam>();
    public void Init(List<AppData.UserTeam> list, int currentTeam)
    {
        itemIndex = currentTeam;
        if (!init)
        {
            init = true;
            GetAllControl();
            GetListItemControl(ref listItemTeamBattle);
        }

        // With no teams, the stored list keeps its previous contents and the scroller is put into
        // single-item mode.
        if (list != null && list.Count > 0)
        {
            listUserTeam = list;
            HaveOneItem(listUserTeam.Count == 1);
            UpdateIndex(listUserTeam.Count);

            ResetAutoMove();
        }
        else
        {
            HaveOneItem(true);
        }
    }

    public override void ChangeLeftProcess()
    {
        base.ChangeLeftProcess();
        ChangeLeftItemControl(ref listItemTeamBattle);
        UpdateIndex(listUserTeam.Count);

    }

    public override void ChangeRightProcess()
    {
        base.ChangeRightProcess();
        ChangeRightItemControl(ref listItemTeamBattle);
        UpdateIndex(listUserTeam.Count);
    }

    /// <summary>
    /// Every position is used minus one, so itemIndex, itemLeftPos and itemRightPos must lie
    /// between 1 and Count. Control 1 is the centre and controls 0 and 2 are the sides, which are
    /// filled only when there is more than one team.
    /// </summary>
    public override void UpdateDataItem()
    {
        base.UpdateDataItem();

        if (listUserTeam != null && listUserTeam.Count > 0)
        {
            if (listUserTeam.Count > 1)
            {
                listItemTeamBattle[0].UpdateData(listUserTeam[itemLeftPos - 1]);
                listItemTeamBattle[2].UpdateData(listUserTeam[itemRightPos - 1]);
            }
            listItemTeamBattle[1].UpdateData(listUserTeam[itemIndex - 1]);
        }
    }
}
