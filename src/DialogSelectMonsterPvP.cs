/*
 * Lets a PvP player pick monsters for their slot, up to a limit from MultiManager. BeforeShow
 * builds a fresh PvPSlot from the local player, copies its SelectedMonster flags into the toggles
 * and badges, and computes RemainNum. During that setup preventUpdate is true, so toggle callbacks
 * into SelectMonster are ignored. SelectMonster keeps the slot flags, the selectedMonster index
 * list, the badge numbers and RemainNum in step with each toggle change. Apply sends
 * selectedMonster to MultiManager and closes with OK.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Foundation.Databinding;
using AppData;

using TMPro;

public class DialogSelectMonsterPvP : DialogContext {
	/// <summary>
	/// monsters and selectedBadges are parallel arrays indexed by monster slot, and each badge's
	/// parent object is active only while its toggle is on.
	/// </summary>
	public Toggle[] monsters;
	public TextMeshProUGUI[] selectedBadges;
	[SerializeField] private int remainNum;
	public int RemainNum {
		get { return remainNum; }
		set
		{
			remainNum = value;
			NotifyProperty ("RemainNum", value);
		}
	}

	[SerializeField] private bool _host;

	public bool IsHost {
		get { return _host; }
		set
		{
			_host = value;
			NotifyProperty ("IsHost", value);
		}
	}

	private PvPData.PvPSlot _data;
	public PvPData.PvPSlot Data {
		get { return _data; }
		set
		{
			_data = value;
			NotifyProperty ("Data", value);
		}
	}

	[SerializeField] private bool _isSelected;

	public bool IsSelected {
		get { return _isSelected; }
		set
		{
			_isSelected = value;
			NotifyProperty ("IsSelected", value);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		if (args != null && args.Length > 0)
		{
			// args[0] must be a boxed bool; any other type throws on the unboxing cast.
			IsHost = (bool)args [0];
		}
	}

	private List<int> selectedMonster;
	/// <summary>
	/// curSelectedMonster is filled only in BeforeShow, to compute the first RemainNum.
	/// selectedMonster is rebuilt on each change and is the list Apply sends.
	/// </summary>
	private List<int> curSelectedMonster;

    private bool preventUpdate;

    public override void BeforeShow()
	{
		base.BeforeShow ();
        this.Data = new PvPData.PvPSlot(MultiManager._Instance.GetMyPlayerDto(), string.Empty, false, false, null);		
		curSelectedMonster = new List<int> ();
        // Setting isOn below can raise toggle events that call SelectMonster, and this flag makes
        // those calls return early.
        preventUpdate = true;

        selectedMonster = new List<int>();
        for (int i = 0; i < Data.SelectedMonster.Count; i++)
        {
            if (Data.SelectedMonster[i])
            {
                curSelectedMonster.Add(i);
                monsters[i].isOn = true;
                selectedBadges[i].transform.parent.gameObject.SetActive(true);
                selectedMonster.Add(i);
            }
            else
            {
                monsters[i].isOn = false;
                selectedBadges[i].transform.parent.gameObject.SetActive(false);
            }
        }

        SetMonsterNum();
        preventUpdate = false;
        // Example: a selectable number of 3 with 1 monster already flagged gives RemainNum 2 and
        // IsSelected false; RemainNum 0 or less sets IsSelected.
        this.RemainNum = MultiManager._Instance.GetSelectableNum (this.Data.Id, this.Data.Team) - curSelectedMonster.Count;
		if (this.RemainNum <= 0) {
			IsSelected = true;
		} else {
			IsSelected = false;
		}
	}

	public void SelectMonster (int index)
	{
        if (preventUpdate)
            return;
		
		if (MultiManager._Instance.RoomMembers == null || MultiManager._Instance.RoomMembers.Count <= 1) {
			this.Hide();
		}
		
		// Counts the slot's flags before this toggle is recorded, because SelectedMonster[index]
		// is written below.
		var selected = Data.GetSelectedNum ();
		var remain = MultiManager._Instance.GetSelectableNum (this.Data.Id, this.Data.Team);

        var isOn = monsters [index].isOn;

		// When the limit is reached and a toggle turns on, the other selected toggle with the
		// highest index is switched off to make room. Example: limit 2 with 0 and 3 on; turning on
		// 1 switches off 3, which leaves 0 and 1.
		if (selected >= remain && isOn)
		{
			for (int i = monsters.Length-1; i >= 0; i--)
			{
				if (monsters [i].isOn && i != index)
				{
					monsters [i].isOn = false;
					Data.SelectedMonster [i] = false;
					break;
				}
			}
		}

		this.Data.SelectedMonster [index] = isOn;

        selectedMonster = new List<int>();
		for (int i = 0; i < monsters.Length; i++) {
			if (monsters [i].isOn) {
                selectedMonster.Add(i);
			}
		}

        if (monsters[index].isOn)
        {
            selectedBadges[index].transform.parent.gameObject.SetActive(true);
        }
        else
        {
            selectedBadges[index].transform.parent.gameObject.SetActive(false);
        }


        SetMonsterNum();		
		// remain is the limit read before the change, so RemainNum is the limit minus the count
		// after it.
		this.RemainNum = remain - Data.GetSelectedNum ();
		if (this.RemainNum <= 0) {
			IsSelected = true;
		} else {
			IsSelected = false;
		}
	}


	/// <summary>
	/// Numbers the badges of the toggles that are on, in index order: with 0, 2 and 5 on, the
	/// EVRARIO_MONSTER_BADGE_NUM format gets 1, 2 and 3. Badges of toggles that are off keep their
	/// old text but stay hidden.
	/// </summary>
	public void SetMonsterNum() {
		int count = 0;
		for (int i = 0; i < monsters.Length; i++)
		{
			if (monsters [i].isOn)
			{
				count++;
				selectedBadges [i].text = String.Format (GameDefine.EVRARIO_MONSTER_BADGE_NUM, count);
			}
		}
	}

    public void Apply()
    {
        // Sends the list rebuilt by the last SelectMonster call, or the one from BeforeShow if
        // nothing changed.
        MultiManager._Instance.UserSelectMonster(this.Data.Id, this.selectedMonster, false);
        this.DialogCallBack ((int)DialogEnum.OK);
	}
}
