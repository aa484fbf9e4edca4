/*
 * NONE is set to -1, so HOME starts at 0 and MENU ends at 5; an unset field therefore reads as
 * HOME, not NONE.
 */
using UnityEngine;

public enum FooterButtonType {
	NONE = -1,
	HOME,
	MONSTER,
	GACHA,
	SHOP,
	FRIEND,
	MENU
}
