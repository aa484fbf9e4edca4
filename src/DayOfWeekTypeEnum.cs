/// <summary>
/// Days start at SUNDAY as 0, matching System.DayOfWeek numbering, with NONE placed last at 7.
/// </summary>
public enum DayOfWeekTypeEnum
{
	SUNDAY, 
	MONDAY, 
	TUESDAY, 
	WEDNESDAY, 
	THURSDAY, 
	FRIDAY, 
	SATURDAY, 
	NONE
}
