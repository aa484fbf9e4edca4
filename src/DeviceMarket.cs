/*
 * Store names are lowercase members, so ToString() yields lowercase text; applestore is 0 and the
 * default.
 */
using UnityEngine;
public enum DeviceMarket
{
	applestore,
	googleplay,
	tstore,
	qme,
	op,
	amazon,
	appstorevn,
	samsung
}
