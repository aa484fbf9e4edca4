/*
 * Unit, Aoe and Miss are 0 to 2, unlike GameProto.SkillScope's 2, 3 and 1.
 */
namespace Battle
{
    public enum SkillType
	{
        Unit,Aoe,Miss
	}
}
