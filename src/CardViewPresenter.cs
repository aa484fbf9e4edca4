using System;
using UnityEngine;

/// <summary>
/// One selectable card of the registration screen: the card's id and the button that picks it.
/// Pressing SelectCardButton raises Selected with CardId, so the screen can mark which card is
/// chosen by changing each card's button text.
/// </summary>
public class CardViewPresenter : ViewPresenter
{
	public long CardId;
	public ButtonViewPresenter SelectCardButton;

	/// <summary>
	/// Raised when this card's select button is pressed.
	/// </summary>
	public event EventHandler<CardViewPresenterEventArgs> Selected;

	/// <summary>
	/// Creates the select button when none was given and listens to its presses. base.Load stays
	/// last, so ViewDidLoad handlers see the button.
	/// </summary>
	public override void Load()
	{
		if (SelectCardButton == null)
		{
			GameObject btnObj = new GameObject("SelectCardButton");
			btnObj.transform.SetParent(transform);
			SelectCardButton = btnObj.AddComponent<ButtonViewPresenter>();
			SelectCardButton.Text = "Select";
		}
		SelectCardButton.Clicked -= SelectCardButton_Clicked;
		SelectCardButton.Clicked += SelectCardButton_Clicked;
		base.Load();
	}

	private void SelectCardButton_Clicked(object sender, ButtonPresenterEventArgs e)
	{
		if (Selected != null)
			Selected(this, new CardViewPresenterEventArgs(CardId));
	}

	public override void Show()
	{
		SelectCardButton.Show();
		base.Show();
	}

	public override void Hide()
	{
		SelectCardButton.Hide();
		base.Hide();
	}

	public override void Enable()
	{
		SelectCardButton.Enable();
		base.Enable();
	}

	public override void Disable()
	{
		SelectCardButton.Disable();
		base.Disable();
	}
}
