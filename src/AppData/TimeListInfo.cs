/*
 * Holds one display row pairing a master area with a preformatted time text and its TimeTypeEnum
 * kind.
 */
using AppData;

namespace AppData
{
public class TimeListInfo
{
	public TimeListInfo(MasterArea area, string time, TimeTypeEnum timeType)
	{
		AreaInfo = area;
		TimeText = time;
		TimeType = timeType;
	}

	public string TimeText { get; set; }
	public MasterArea AreaInfo { get; set; }
	public TimeTypeEnum TimeType { get; set; }
}
}
