/*
 * Holds one Result message as plain properties with no validation, and the serializer partial
 * reads and writes them. Fields start at their defaults, and ListPoisionEffect stays null until a
 * caller or deserializer sets it.
 */
namespace BattleProto
{
	[global::System.Serializable]
	public partial class Result
	{
		public Result() {}
		
		private string _Name;
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		private int _IdxStop;
		public int IdxStop
		{
			get { return _IdxStop; }
			set { _IdxStop = value; }
		}
		private int _IdxStopAt;
		public int IdxStopAt
		{
			get { return _IdxStopAt; }
			set { _IdxStopAt = value; }
		}
		private BattleProto.Skill _Skill;
		public BattleProto.Skill Skill
		{
			get { return _Skill; }
			set { _Skill = value; }
		}
		private bool _IsCoop;
		public bool IsCoop
		{
			get { return _IsCoop; }
			set { _IsCoop = value; }
		}
		private bool _IsSkip;
		public bool IsSkip
		{
			get { return _IsSkip; }
			set { _IsSkip = value; }
		}
		/// <summary>
		/// When this is null, each deserializer replaces it with an empty list before parsing.
		/// </summary>
		private global::System.Collections.Generic.List<BattleProto.EffectResult> _ListPoisionEffect;
		public global::System.Collections.Generic.List<BattleProto.EffectResult> ListPoisionEffect
		{
			get { return _ListPoisionEffect; }
			set { _ListPoisionEffect = value; }
		}
	}
	
}
