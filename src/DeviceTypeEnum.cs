/// <summary>
/// Device kinds where ALL and PC follow the two mobile platforms; NONE is 0.
/// </summary>
public enum DeviceTypeEnum
{
	NONE,
	IOS,
	ANDROID,
	ALL,
	PC
}
