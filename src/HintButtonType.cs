/*
 * Three hint button kinds; NONE is 0 and so the default.
 */
using UnityEngine;

public enum HintButtonType
{
    NONE, GACHA, EVENT
}
