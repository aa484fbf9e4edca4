/// <summary>
/// Two rarities; FOUR_STAR is 0 and therefore the default of unset fields.
/// </summary>
public enum EventRarityEnum
{
    FOUR_STAR, FIVE_STAR
}
