/// <summary>
/// Five goods kinds; ITEM is 0 and so the default value.
/// </summary>
public enum GoodsTypeEnum
{
	ITEM, GACHA, GACHA_NEWBIE, MONPASS, GROWTH_PACK
}
