/// <summary>
/// The playing of battle skills on screen. PerformSkill: one skill being played; the battle code only
/// names a set of them in a using alias (Battle.State: PerformSkillSet) and uses no member of it.
/// </summary>
public class Performance
{
    public class PerformSkill
    {
    }
}
