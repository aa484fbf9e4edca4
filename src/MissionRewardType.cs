/// <summary>
/// Five reward kinds; DIAMOND is 0 and so the default.
/// </summary>
public enum MissionRewardType
{
    DIAMOND, MATERIAL, RARE_MEDAL, MONSTER, SKILL
}
