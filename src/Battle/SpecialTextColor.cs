/*
 * Three text colors; Color1 is zero and so the default.
 */
namespace Battle{
	public enum SpecialTextColor{
		Color1,
		Color2,
		Color3,
	}
}
