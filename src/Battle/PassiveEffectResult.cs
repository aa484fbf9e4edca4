using System;
using AppData;

namespace Battle
{
	/// <summary>
	/// One activation of a passive effect: the fighter that holds it, the fighter it acts on, the
	/// master effect, and the monster item it comes from (null for a passive skill).
	/// </summary>
	[Serializable]
	public class PassiveEffectResult
	{
		public Character character;
		public Character target;
		public MasterPassiveEffect passiveEffect;
		public MasterMonsterItem MonsterItem;
		public PassiveResultTypeEnum ResultType;
		// Set for a result produced in the current turn; results carried from earlier turns are not
		// new.
		public bool IsNew = true;
		// When it was produced, so later parameter changes are applied after earlier ones.
		public long TimeStamp;

		public PassiveEffectResult()
		{
			TimeStamp = TimeHelper.CurrentTimeStamp();
		}

		public string CharCode
		{
			get { return character == null ? null : character.code; }
		}

		public string TargetCode
		{
			get { return target == null ? null : target.code; }
		}
	}
}
