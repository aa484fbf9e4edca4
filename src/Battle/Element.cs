/*
 * Elements numbered from zero, so NONE is last at three, unlike GameProto.Attribute.
 */
namespace Battle
{
	public enum Element {
		FIRE,
		WATER,
		TREE,
		NONE
	}
}
