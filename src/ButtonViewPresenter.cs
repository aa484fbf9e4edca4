using System;
using UnityEngine;

/// <summary>
/// Immediate-mode button drawn at Position with Text. A press raises Clicked; while the button is
/// disabled (IsEnable false or Disable called) it is drawn greyed out and cannot be pressed.
/// </summary>
public class ButtonViewPresenter : ViewPresenter
{
	public Rect Position;
	public string Text;
	/// <summary>
	/// Hidden by default; nothing is drawn until Show is called.
	/// </summary>
	private bool show = false;
	private bool enable = true;

	/// <summary>
	/// Raised when the button is pressed while shown and enabled.
	/// </summary>
	public event EventHandler<ButtonPresenterEventArgs> Clicked;

	public bool IsEnable
	{
		get { return enable; }
		set { enable = value; }
	}

	private void OnGUI()
	{
		if (show)
		{
			// Shared GUI.enabled is set and not restored, so later IMGUI controls inherit it.
			GUI.enabled = enable;
			if (GUI.Button(Position, Text) && enable)
			{
				OnClicked();
			}
		}
	}

	/// <summary>
	/// Raises Clicked; the null check lets a press with no subscriber do nothing.
	/// </summary>
	protected virtual void OnClicked()
	{
		if (Clicked != null)
			Clicked(this, new ButtonPresenterEventArgs());
	}

	public override void Show()
	{
		show = true;
		base.Show();
	}

	public override void Hide()
	{
		show = false;
		base.Hide();
	}

	public override void Enable()
	{
		enable = true;
		base.Enable();
	}

	public override void Disable()
	{
		enable = false;
		base.Disable();
	}
}
