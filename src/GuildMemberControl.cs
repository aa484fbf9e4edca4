/*
 * Stores a guild member record set through binding and passes each non-null record to the assigned
 * view model.
 */
using UnityEngine;

public class GuildMemberControl : MonoBehaviour, IBinding
{
	public GuildMemberViewModel GuildMemberViewModel;
	
	private AppData.UserGuildMember _userGuildMember;
	public object DataInstance
	{
		get
		{
			return _userGuildMember;
		}
		set
		{
			// Null only clears the stored record and leaves the view model untouched.
			if (value == null)
			{
				_userGuildMember = null;
				return;
			}
			_userGuildMember = (AppData.UserGuildMember) value;
			this.GuildMemberViewModel.UpdateData(_userGuildMember);
		}
	}
}
