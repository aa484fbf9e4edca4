/// <summary>
/// Exposes start and end dates as long values.
/// </summary>
public interface IObjectWithTime
{
	long StartDate();
	long EndDate();
}
