/// <summary>
/// The rental endpoints APIRental can call; each has its path in APIRental.APIGroup.
/// </summary>
public enum API_RENTAL
{
	API_RENTAL_LEASE,
	API_RENTAL_SEARCH_MONSTER,
	API_RENTAL_SELECT_MONSTER,
	API_RENTAL_ACCEPT,
	API_RENTAL_CANCEL,
	API_RENTAL_CHECK,
	API_RENTAL_RELEASE
}
