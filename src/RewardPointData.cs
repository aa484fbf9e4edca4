/*
 * Plain holder of three display strings for one reward point entry.
 */
using UnityEngine;

public class RewardPointData
{
    public string Icon;
    public string Amo;
    public string Point;
}
