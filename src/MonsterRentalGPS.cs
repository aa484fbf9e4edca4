/// <summary>
/// The GPS rental screen (ContextEnum.SCENE_MONSTER_RENTAL_GPS). Callers open it with the kind of
/// rental as the first argument: RENTAL to lend the chosen monster, RENT to look for a monster to
/// borrow.
/// </summary>
public class MonsterRentalGPS
{
	public enum KindOfRental
	{
		RENTAL,
		RENT
	}
}
