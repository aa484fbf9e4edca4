/*
 * Relays animation timeline events to the rental reward view model: the end-of-frame event asks it
 * to wait for the next scene, and each other event plays a sound by a fixed id.
 */
using UnityEngine;

public class AniRentalTimelineCollection : MonoBehaviour
{
	public DialogRandomCollectionReawrdViewModel rental;

	public void  OnEndOfFrame ()
	{
		rental.OnWaitForNextScene ();
	}

	public void ShowMonsterRental ()
	{
		rental.PlaySoundWith (71);
	}

	public void ShowStoneRental ()
	{
		rental.PlaySoundWith (70);
	}

	public void ShowStoneBeRental ()
	{
		rental.PlaySoundWith (69);
	}

	public void ShowMonsterBeRental ()
	{
		rental.PlaySoundWith (68);
	}

	public void FlyStone ()
	{
		rental.PlaySoundWith (161);
	}
}
