/// <summary>
/// Five exchange kinds; TICKET is 0 and so the default value.
/// </summary>
public enum ExchangeTypeEnum
{
    TICKET,
    RUNE,
    MONSTER,
    JEWEL,
    MATERIAL
}
