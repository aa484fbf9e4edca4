/*
 * Three skill categories; None is zero and so the default.
 */
namespace Battle
{
    public enum SkillTypeEnum
    {
        None, Normal, Special
    }
}
