/*
 * Four explicitly numbered enums; in every one of them zero is NONE or None, so that member is the
 * default.
 */
namespace GameProto
{
    /// <summary>
    /// Here FIRE is 1, whereas Battle.Element gives FIRE zero.
    /// </summary>
    public enum Attribute
    {
        NONE = 0,
        FIRE = 1,
        WATER = 2,
        TREE = 3,
    }

    public enum RPCMode
    {
        None = 0,
        Others = 1,
        All = 2,
    }

    public enum SkillAbNormal
    {
        NONE = 0,
        NORMAL = 1,
        Slip = 2,
        FREEZING = 3,
        PARALYSIS = 4,
    }

    public enum SkillScope
    {
        NONE = 0,
        MISS = 1,
        UNIT = 2,
        AOE = 3,
    }
}
