/// <summary>
/// Point types a room setting filters on (RoomSetting.PointType, by name): LV is the player level.
/// </summary>
public enum RoomStateTypeValue
{
	LV
}
