using System.Collections.Generic;
using UnityEngine;
using AppData;
using Foundation.Databinding;
using UnityEngine.UI;
public class LoopScrollViewChoseEnemyArenaTraining : ModuleContext {

	public RectTransform leftPanel;
	public RectTransform centerPanel;
	public RectTransform rightPanel;
	public RectTransform scroll;
	public ScrollRect scrollRect;
	public GameObject dotObj;
	public Transform rootDot;

	public List<TeamBattle> listTeam;

	public Sprite dotDefault;
	public Sprite dotHight;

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

	protected bool isMove
	{
		set { scrollRect.enabled = !value; }
	}

	private TeamBattle temp;

	public SceneArenaTrainingChoseEnemyViewModel teamSelect;

	private bool IsVirtualTeam ;
	public UserTeam VirtualTeam;
	public List<UserTeam> listUserTeam = new List<UserTeam> ();


	/// <summary>
	/// CurrentTeam is a 1-based position in listUserTeam, not a team id. The virtual team gets id
	/// maxTeam+1 and first becomes the current page. A later id match with userTeam overrides that,
	/// and if several ids match, the last one wins.
	/// </summary>
	public virtual void Init(int currTeam, int maxTeam, UserTeam userTeam)
	{
		CurrentTeam = currTeam;
		maxUserTeam = maxTeam;
		IsVirtualTeam = true;
		var ut = teamService.GetAutoTeamTrainingArena ();
		ut.Id = (maxTeam + 1).ToString();
		VirtualTeam = ut;
		listUserTeam = teamService.GetAllTeam ();
		if (IsVirtualTeam) {
			maxUserTeam++;
			listUserTeam.Add (VirtualTeam);
			CurrentTeam = maxUserTeam;
		}

		for (int i = 0; i < listUserTeam.Count; i++) {
			if (listUserTeam [i].Id == userTeam.Id) {
				CurrentTeam = i+1;
			}
		}
        UpdateDataTeam();

	}

	public virtual void UpdateDataTeam()
	{
		// listTeam is ordered left, centre, right. Example with 4 entries: CurrentTeam 1 wraps the
		// left panel to 4 and puts 2 on the right, and CurrentTeam 4 wraps the right panel to 1.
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
	}
}
