using System;

/// <summary>
/// Data for a card selection: the id of the card that was chosen.
/// </summary>
public class CardViewPresenterEventArgs : EventArgs
{
	public long CardId;

	public CardViewPresenterEventArgs(long cardId)
	{
		CardId = cardId;
	}
}
