/// <summary>
/// Values the server's API answers carry that screens compare against.
/// </summary>
public static class APIConst
{
	/// <summary>
	/// Status of a mission whose condition is met (its reward may still be waiting).
	/// </summary>
	public const MissionStatusTypeEnum MISSION_STATUS_COMPLATE = MissionStatusTypeEnum.COMPLETED;
}
