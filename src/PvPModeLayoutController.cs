/*
 * Fills the two PvP room rosters, listA for team A and listB for team B, from observable member
 * collections. A slot's controller gets new data only when that data differs from what the slot
 * already holds. Any update or reset shows all childObjs together, and Hide turns them all off,
 * with childObjs[0] standing for the whole group's state.
 */
using System;
using System.Linq;
using UnityEngine;

using Gameprotobuf;
using Foundation.Databinding.View;

public class PvPModeLayoutController : MonoBehaviour
{
	public PvPRoomMemberController[] listA;
	public PvPRoomMemberController[] listB;

	public GameObject[] childObjs;

	/// <summary>
	/// Everything is turned on only when childObjs[0] is off, since its state is taken for the
	/// whole group.
	/// </summary>
	void Active()
	{
		if (!childObjs[0].activeSelf)
		{
			for (int i = 0; i < childObjs.Length; i++)
			{
				childObjs[i].SetActive(true);
			}
		}
	}

	public void UpdateAllTeam(Foundation.Databinding.Model.ObservableCollection<PvPData.PvPRoomMember> teamA, Foundation.Databinding.Model.ObservableCollection<PvPData.PvPRoomMember> teamB)
	{
		Active();
		UpdateTeam(PlayerTeam.TeamA, teamA);
		UpdateTeam(PlayerTeam.TeamB, teamB);
	}

	public void UpdateTeam(Gameprotobuf.PlayerTeam team, Foundation.Databinding.Model.ObservableCollection<PvPData.PvPRoomMember> members)
	{
		Active();
		PvPRoomMemberController[] curList = null;
		// Any team other than TeamA is written to listB.
		if (team == Gameprotobuf.PlayerTeam.TeamA)
		{
			curList = listA;
		}
		else
		{
			curList = listB;
		}

		if (curList == null)
		{
			return;
		}

		// Only slots with a matching member are touched. With 3 slots and 2 members, slot 2 keeps
		// its old data.
		for (int i = 0; i < curList.Length; i++)
		{
			if (i < members.Count)
			{
				// Assigning DataInstance reruns the slot's display logic, so members that have not
				// changed are skipped.
				if (CheckDataDifferent(curList[i].DataInstance as PvPData.PvPRoomMember, members[i]))
				{
					curList[i].DataInstance = members[i];
				}
			}
		}
	}

	public void Hide()
	{
		if (!childObjs[0].activeSelf)
		{
			return;
		}

		for (int i = 0; i < childObjs.Length; i++)
		{
			childObjs[i].SetActive(false);
		}
	}
	
	public bool CheckDataDifferent(PvPData.PvPRoomMember memA, PvPData.PvPRoomMember memB)
	{
		// A missing member on either side always counts as a change.
		if (memA == null || memB == null)
		{
			return true;
		}
		if (memA.Id != memB.Id)
		{
			return true;
		}
		if (memA.IsEmpty != memB.IsEmpty)
		{
			return true;
		}
        if (memA.SubIcon1 != memB.SubIcon1)
        {
            return true;
        }
		if (memA.Name != memB.Name)
		{
			return true;
		}
		if (memA.Slot != memB.Slot)
        {
			return true;
		}
		// SelectedMonster entries are compared by index, up to memA's count.
		for (int i = 0; i < memA.SelectedMonster.Count; i++)
		{
			if (memA.SelectedMonster[i] != memB.SelectedMonster[i])
			{
				return true;
			}
		}
		if (memA.IsLeader != memB.IsLeader)
		{
			return true;
		}
		if (memA.Team != memB.Team)
		{
			return true;
		}

		return false;
	}

	public void ResetAllData()
	{
		Active();
		for (int i = 0; i < listA.Length; i++)
		{
			// Each slot gets a fresh member built from its own index and team.
			listA[i].DataInstance = new PvPData.PvPRoomMember(i, Gameprotobuf.PlayerTeam.TeamA);
		}

		for (int i = 0; i < listB.Length; i++)
		{
			listB[i].DataInstance = new PvPData.PvPRoomMember(i, Gameprotobuf.PlayerTeam.TeamB);
		}
	}
}
