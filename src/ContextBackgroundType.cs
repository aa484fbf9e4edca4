/// <summary>
/// Background image kinds; IMG_DEFAULT is zero, so the type's default value is IMG_DEFAULT.
/// </summary>
public enum ContextBackgroundType
{
	IMG_DEFAULT,
	IMG_HOME,
	IMG_MONSTER_DETAILS,
	IMG_GACHA,
	IMG_ARENA,
	IMG_GUILD,
	IMG_GUILD_TOP,
	IMG_BG_LIST_SERIES,
	IMG_BG_COLLECTION_DETAIL,
	IMG_BG_HEROES_CHALLENGE,
	IMG_BG_MASTER_ARENA_LEAGUE
}
