using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AppData;
using Foundation.Databinding;
public class LoopScrollViewGachiTraining : LoopScrollViewGachi {

	private bool IsVirtualTeam ;
	public UserTeam VirtualTeam;
	public List<UserTeam> listUserTeam = new List<UserTeam> ();
	public override void Init(int currTeam, int maxTeam)
	{
		CurrentTeam = currTeam;
		maxUserTeam = maxTeam;
		IsVirtualTeam = true;
		var ut = teamService.GetAutoTeamTrainingArena ();
		// The virtual team takes id maxTeam+1 and the last position, and starts as the current
		// page. For example, 3 stored teams give maxUserTeam 4, with the virtual team at position
		// 4.
		ut.Id = (maxTeam + 1).ToString();
		VirtualTeam = ut;
		listUserTeam = teamService.GetAllTeam ();
		if (IsVirtualTeam) {
			maxUserTeam++;
			listUserTeam.Add (VirtualTeam);
			CurrentTeam = maxUserTeam;
		} else {
			ClearListDot ();
		}

		int dotNumberExisting = 0;
		if (listDot != null && listDot.Count > 0) {
			dotNumberExisting = listDot.Count;
		}

		for (int i = 0; i < (maxUserTeam - dotNumberExisting); i++)
		{
			GameObject dotClone = Instantiate(dotObj, Vector3.zero, transform.rotation);
			dotClone.transform.SetParent(rootDot, false);
			listDot.Add(dotClone.GetComponent<Image>());
		}

		CheckDot();
		UpdateDataTeam();
	}

	/// <summary>
	/// Uses the same wrap-around as the base class but by list index, and without the BlockStart
	/// delay, so a BlockStart set by a move is not cleared here.
	/// </summary>
	public override void UpdateDataTeam()
	{
		listTeam[1].UpdateData(listUserTeam[CurrentTeam-1]);

		int leftPanelTeam = CurrentTeam - 1;
		int rightPanelTeam = CurrentTeam + 1;

		if (leftPanelTeam == 0)
		{
			leftPanelTeam = maxUserTeam;
		}

		listTeam[0].UpdateData(listUserTeam[leftPanelTeam-1]);


		if (rightPanelTeam > maxUserTeam)
		{
			rightPanelTeam = 1;
		}

		listTeam[2].UpdateData(listUserTeam[rightPanelTeam-1]);

		teamSelect.OnPageChange(CurrentTeam);
		isMove = false;
	}

	public override void OnChangeUserTeam(UserTeam change)
	{
		// Rebuilt from TeamService so added or deleted teams appear, and the virtual team is then
		// appended again so it stays last. RemoveSurplusDots below clamps CurrentTeam to the new
		// count.
		maxUserTeam = teamService.GetAllTeam().Count;
		listUserTeam = teamService.GetAllTeam ();

		if (IsVirtualTeam) {
			maxUserTeam++;
			listUserTeam.Add (VirtualTeam);
		} else {
			ClearListDot () ;
		}

		int dotNumberExisting = 0;
		if (listDot != null && listDot.Count > 0) {
			dotNumberExisting = listDot.Count;
		}
		for (int i = 0; i < (maxUserTeam - dotNumberExisting); i++)
		{
			GameObject dotClone = Instantiate(dotObj, Vector3.zero, transform.rotation);
			dotClone.transform.SetParent(rootDot, false);
			listDot.Add(dotClone.GetComponent<Image>());
		}

		RemoveSurplusDots();
		CheckDot();
		UpdateDataTeam();
	}
    private void ClearListDot()
    {
        if (listDot != null && listDot.Count > 0)
        {
            foreach (var item in listDot)
            {
                Destroy(item.gameObject);
            }
            listDot.Clear();
        }
    } 


    /// <summary>
    /// Regenerates the virtual team and puts it in the last slot with id maxUserTeam. Any exception
    /// from the lookup or the refill is caught and ignored, which leaves the panels unchanged.
    /// </summary>
    public override void updateAutoTeam()
    {
        try
        {
            UserTeam ut = teamService.GetAutoTeamTrainingArena();
            if (ut != null)
            {
                ut.Id = maxUserTeam.ToString();
                VirtualTeam = ut;
                listUserTeam[maxUserTeam - 1] = VirtualTeam;
                UpdateDataTeam();
            }
        }
        catch (System.Exception)
        {
        }
        

    }
}
