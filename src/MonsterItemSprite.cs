using System;
using UnityEngine;

/// <summary>
/// One entry of an inspector list pairing a monster item type with the icon shown for it.
/// </summary>
[Serializable]
public class MonsterItemSprite
{
    public MonsterItemType type;
    public Sprite sprite;
}
