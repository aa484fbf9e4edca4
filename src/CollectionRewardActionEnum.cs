/// <summary>
/// Collection reward actions with no NONE member, so NORMAL_COMPLETE at zero is the default.
/// </summary>
public enum CollectionRewardActionEnum
{
	NORMAL_COMPLETE,
	FULL_COMPLETE,
	RECEIVE_NORMAL_REWARD,
	END_ANIM_NORMAL_COMPLETE,
	END_ANIM_FULL_COMPLETE
}
