/// <summary>
/// Two price kinds; DIAMOND is 0, so it is the default.
/// </summary>
public enum GachaPriceTypeEnum
{
    DIAMOND,
    PURCHASE
}
