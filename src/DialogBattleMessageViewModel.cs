/*
 * Simple battle message with title, content and one button; the texts are kept in the base class's
 * named value store and sent to bindings, and OK returns callback 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogBattleMessageViewModel : DialogContext
{
	public DialogBattleMessageViewModel()
	{
	}

	/// <summary>
	/// Ignores the requested order and always uses 102.
	/// </summary>
	protected override IEnumerator FixContext(int sortingOrder = 50)
	{
		return base.FixContext(102);
	}

	[Show]
	public string Title
	{
		get
		{
			return this.GetValueAsString("Title");
		}
		set
		{
			this.SetValueAndNotify("Title", value);
		}
	}

	[Show]
	public string Content
	{
		get
		{
			return this.GetValueAsString("Content");
		}
		set
		{
			this.SetValueAndNotify("Content", value);
		}
	}

	[Show]
	public string BtnText
	{
		get
		{
			return this.GetValueAsString("BtnText");
		}
		set
		{
			this.SetValueAndNotify("BtnText", value);
		}
	}

	/// <summary>
	/// Requires at least two arguments (title and content); a third, when present, sets the button
	/// label, otherwise it defaults to "O K".
	/// </summary>
	public override void PassParams(params object[] args)
	{
		base.PassParams(args);

		this.Title = args[0].ToString();
		this.Content = args[1].ToString();
		this.BtnText = ((args.Length > 2) ? args[2].ToString() : "O K");
	}

	public void OnOkClick()
	{
		base.DialogCallBack(0);
	}
}
