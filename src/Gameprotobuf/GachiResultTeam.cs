namespace Gameprotobuf
{
	/// <summary>
	/// Values of GachiResultData.Win (an int on the wire): whether the member won, lost or drew.
	/// </summary>
	public static class GachiResultTeam
	{
		public const int GACHI_RESULT_DRAW = 0;
		public const int GACHI_RESULT_WIN = 1;
		public const int GACHI_RESULT_LOSE = 2;
	}
}
