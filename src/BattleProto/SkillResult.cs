/*
 * Holds one SkillResult message as plain properties: an attacker message, two strings and a flag,
 * each null or false until set.
 */
namespace BattleProto
{
	[global::System.Serializable]
	public partial class SkillResult
	{
		public SkillResult() {}
		
		private BattleProto.Character _Attacker;
		public BattleProto.Character Attacker
		{
			get { return _Attacker; }
			set { _Attacker = value; }
		}
		private string _Skill;
		public string Skill
		{
			get { return _Skill; }
			set { _Skill = value; }
		}
		private bool _IsOver;
		public bool IsOver
		{
			get { return _IsOver; }
			set { _IsOver = value; }
		}
		private string _AttackerCode;
		public string AttackerCode
		{
			get { return _AttackerCode; }
			set { _AttackerCode = value; }
		}
	}
	
}
