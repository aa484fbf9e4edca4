/// <summary>
/// Four friend states; REQUEST is 0 and so the default.
/// </summary>
public enum FriendStatusTypeEnum
{
	REQUEST, FRIEND, CANCEL, REMOVED
}
