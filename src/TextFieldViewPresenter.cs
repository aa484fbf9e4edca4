/*
 * Text field drawn in OnGUI only while shown. Edits are written back to Text and capped at 20
 * characters, and the enable flag is applied to GUI.enabled before drawing.
 */
using UnityEngine;

public class TextFieldViewPresenter : ViewPresenter
{
	public Rect Position;
	public string Text;
    private bool show = false;
    private bool enable = true;

	private void OnGUI()
	{
		if (show)
		{
			GUI.enabled = enable;
            Text = GUI.TextField(Position, Text, 20);
		}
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
