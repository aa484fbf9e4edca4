using UnityEngine;

/// <summary>
/// Immediate-mode text label drawn at Position with Text, aligned inside its rect by Alignment.
/// </summary>
public class LabelViewPresenter : ViewPresenter
{
	public Rect Position;
	public string Text;
	public TextAnchor Alignment = TextAnchor.UpperLeft;
	/// <summary>
	/// Hidden by default; nothing is drawn until Show is called.
	/// </summary>
	private bool show = false;
	private bool enable = true;

	private void OnGUI()
	{
		if (show)
		{
			// Shared GUI.enabled is set and not restored, so later IMGUI controls inherit it.
			GUI.enabled = enable;
			GUIStyle style = new GUIStyle();
			style.alignment = Alignment;
			GUI.Label(Position, Text, style);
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
