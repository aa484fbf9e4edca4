/// <summary>
/// Error statuses of the guild role APIs (promote, demote, remove a sub master). 1020 is the
/// status the other guild screens read as "not a member of the guild"; 1022 (the caller lost the
/// sub master role) and 1023 are tested as plain numbers, so these codes stay clear of them.
/// </summary>
public enum GuildMemberStatusCode
{
	MemberNotExist = 1020,
	MemberDoNotAccessPromote = 1024,
	MaxSubMaster = 1025,
	MemberIsMember = 1026,
	MemberIsNoneRoleEdit = 1027
}
