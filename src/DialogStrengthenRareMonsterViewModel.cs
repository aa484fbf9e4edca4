/*
 * Confirmation dialog listing the monsters picked for strengthening; PassParams copies them into a
 * bound list, and the Yes and No buttons report 0 and 1.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Foundation.Databinding.Model;
using UnityEngine;

public class DialogStrengthenRareMonsterViewModel : DialogContext
{
	[SerializeField]
	private bool _isLockCancel;

	public ObservableCollection<AppData.UserMonster> ListSelectedMonster = new ObservableCollection<AppData.UserMonster>();

	public bool IsLockCancel
	{
		get
		{
			return _isLockCancel;
		}
		set
		{
			_isLockCancel = value;
			NotifyProperty("IsLockCancel", value);
		}
	}

	public DialogStrengthenRareMonsterViewModel()
	{
	}

	public void OnClickYesBtn()
	{
		DialogCallBack(0);
	}

	public void OnClickNoBtn()
	{
		DialogCallBack(1);
	}

	public override void PassParams(params object[] args)
	{
		ListSelectedMonster.Clear();
		List<object> list = ((IEnumerable)args[0]).Cast<object>().ToList();
		foreach (object item in list)
		{
			// Items that are not a UserMonster become null entries rather than being skipped.
			AppData.UserMonster selectedMonster = item as AppData.UserMonster;
			ListSelectedMonster.Add(selectedMonster);
		}
		// Without a second argument, IsLockCancel keeps its value from the previous showing;
		// bool.Parse throws unless the text is True or False.
		if (args.Length > 1)
		{
			IsLockCancel = bool.Parse(args[1].ToString());
		}
	}
}
