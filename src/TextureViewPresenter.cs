/*
 * Draws Image into Position from OnGUI while shown. It starts hidden, and the enable flag is
 * applied to GUI.enabled before each draw.
 */
using UnityEngine;

public class TextureViewPresenter : ViewPresenter
{
	public Rect Position;
	public Texture Image;
	private bool show = false;
	private bool enable = true;

	private void OnGUI()
	{
		if (show)
		{
			GUI.enabled = enable;
			GUI.DrawTexture(Position, Image);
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
