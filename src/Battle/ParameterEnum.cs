/*
 * Parameter kinds numbered from zero, so NONE is last at six.
 */
namespace Battle
{
	public enum ParameterEnum {
		ATK,
		DEF,
		SPD,
		HP,
		CRIT,
        INVI,
        NONE
	}
}
