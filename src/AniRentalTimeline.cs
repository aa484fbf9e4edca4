/*
 * Relays timeline animation events to the linked RentalAniViewModel: the end-of-frame event goes
 * to OnWaitForNextScene, and each show event goes to PlaySoundWith with a fixed sound id.
 */
using UnityEngine;

public class AniRentalTimeline : MonoBehaviour
{
	public RentalAniViewModel rental;

	public void OnEndOfFrame()
	{
		rental.OnWaitForNextScene();
	}

	public void ShowMonsterRental()
	{
		rental.PlaySoundWith(71);
	}

	public void ShowStoneRental()
	{
		rental.PlaySoundWith(70);
	}

	public void ShowStoneBeRental()
	{
		rental.PlaySoundWith(69);
	}

	public void ShowMonsterBeRental()
	{
		rental.PlaySoundWith(68);
	}

	public void FlyStone()
	{
		rental.PlaySoundWith(161);
	}
}
