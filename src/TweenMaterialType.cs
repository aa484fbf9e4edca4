/// <summary>
/// Lists tween material kinds; SKILL_BG_EFFECT is the only member.
/// </summary>
public enum TweenMaterialType
{
    SKILL_BG_EFFECT, // スキルBGエフェクト
}
