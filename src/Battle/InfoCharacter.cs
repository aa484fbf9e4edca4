using System;

namespace Battle
{
	/// <summary>
	/// One entry of the turn order bar: a fighter's turn slot (code + "_1".."_3"), its control,
	/// whether it belongs to the local player and whether it is the slot acting now.
	/// </summary>
	[Serializable]
	public class InfoCharacter
	{
		public string turnCode;
		public CharacterControl charCtr;
		public bool isMine;
		public bool iCur;

		/// <summary>
		/// Thumbnail of the fighter's monster, the key the turn bar keeps its icons under; empty for
		/// an enemy (enemies share one icon).
		/// </summary>
		public string ImageId
		{
			get
			{
				if (charCtr == null || charCtr.character == null || charCtr.character.userMonster == null)
				{
					return string.Empty;
				}
				return charCtr.character.userMonster.ThumbnailImageId;
			}
		}
	}
}
