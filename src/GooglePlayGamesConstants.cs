/*
 * Holds one compile-time string constant, usable wherever a constant expression is required.
 */
using UnityEngine;

public static class GooglePlayGamesConstants
{
    public const string achievement_ = "YOUR_ACHIEVEMENT_ID";
}
