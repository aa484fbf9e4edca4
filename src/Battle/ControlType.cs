namespace Battle
{
	/// <summary>
	/// Manual is 0, which is also the default control type.
	/// </summary>
	public enum ControlType {
		Manual,    // 手動
		Auto,      // 自動操作
        Remote     // リモート操作
	}
}
