/*
 * Parses a skill master record and resolves its effect ids into MasterSkillEffect records on
 * demand. ParseObject fills the properties, including SkillEffectList, a list of SkillAffect ids.
 * ListMasterSkillEffect looks those ids up through the MasterSkillEffect CRUD store and caches the
 * result. IsAttack, IsAddStatus, IsAddGold, GetBadStatus and EffectScopeList all read that
 * resolved list, and EffectScopeList keeps a second cache of its own. ResetRef clears both caches,
 * so call it after the data behind them changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
namespace AppData
{
	public class MasterSkill : JsonSerializer
	{
		
		/// <summary>
		/// Resolved effects, built lazily by ListMasterSkillEffect; null means not yet built.
		/// </summary>
		private List<MasterSkillEffect> _listMasterSkillEffect;
		private List<ScopeTypeEnum> _effectScopeList;
	
		public MasterSkill()
		{
		}
		//スキルId
		public string Id { get; set; }
		//スキル名
		public string Title { get; set; }
		//SkillTypeEnum.ACTIVE or PASSIVE
		public SkillTypeEnum SkillType { get; private set; }
		public byte SpecialSkillTurnCondition { get; private set; }
		public bool IsMiss { get; set; }
		//SSR or SR or R
		public RarityTypeEnum RarityType { get; private set; }
		//属性
		public AttributeTypeEnum AttributeType { get; set; }
		//スキル説明
		public string Description { get; private set; }
		public List<SkillAffect> SkillEffectList { get; private set; }
		public SkillAliasTypeEnum SkillAliasType { get; set; }
		//スキルの対象
		public AnimationTypeEnum SkillScope { get; private set; }
		//画像の名前
		public string ImageId { get; private set; }
		//ボイスファイルの名前
		public string VoiceId { get; private set; }
		//全体攻撃フラグ
		public bool IsPackageDamage { get; set; }
		//演出流用アクション
		public SpecialActionEnum SpecialAction { get; private set; }
	
		/// <summary>
		/// Wraps one effect id from "skill_effect_list". ToDict writes the same "id" key that the
		/// dictionary constructor reads, and the parameterless constructor leaves Id at 0.
		/// </summary>
		public class SkillAffect
		{
			public SkillAffect()
			{
			}
			public SkillAffect(Dictionary<string, object> data)
			{
				if (null != data)
				{
					Id = JsonParser.GetInt(data, "id", 0);
				}
			}
			public int Id { get; set; }
			public static List<SkillAffect> ParseList(List<object> list)
			{
				List<SkillAffect> returnList = new List<SkillAffect>();
				if (null == list)
					return returnList;
				foreach (object obj in list)
				{
					// Each element must be a Dictionary<string, object>; any other type makes the
					// cast throw.
					Dictionary<string, object> data = (Dictionary<string, object>)obj;
					SkillAffect common = new SkillAffect(data);
					returnList.Add(common);
				}
				return returnList;
			}
			public Dictionary<string, object> ToDict()
			{
				Dictionary<string, object> dict = new Dictionary<string, object>() { 
					{ "id", Id },
				};
				return dict;
			}
			public static List<object> ToList(List<SkillAffect> list)
			{
				List<object> returnList = new List<object>();
				foreach (SkillAffect obj in list)
				{
					returnList.Add(obj.ToDict());
				}
				return returnList;
			}
		}
	#region Serialize

		public string GetId()
		{
			// Throws while Id is still null, that is, before any Deserialize call or assignment.
			return Id.ToString();
		}

		public string Serialize()
		{
			return CRUDFactory.GetCRUDByModel<MasterSkill>().GetSerializeFromDB( Id );
		}

		public void Deserialize( Dictionary<string, object> dict )
		{
			ParseObject( dict );
		}
		
				public void Deserialize( string json )
		{
			var dict = Json.Deserialize( json ) as Dictionary<string, object>;
			if ( null != dict )
				ParseObject( dict );
		}

		private void ParseObject( Dictionary<string, object> data )
		{
			if ( null != data )
			{
				Id = JsonParser.GetString( data, "id", string.Empty );
				Title = JsonParser.GetString( data, "title", string.Empty );
				SkillType = JsonParser.ParseEnumDefault<SkillTypeEnum>( JsonParser.GetString( data, "skill_type", string.Empty ) );
				// Defaults to 1 when the key is absent.
				SpecialSkillTurnCondition = JsonParser.GetByte( data, "special_skill_turn_condition", 1 );
				IsMiss = JsonParser.GetBool( data, "is_miss", false );
				RarityType = JsonParser.ParseEnumDefault<RarityTypeEnum>( JsonParser.GetString( data, "rarity_type", string.Empty ) );
				AttributeType = JsonParser.ParseEnumDefault<AttributeTypeEnum>( JsonParser.GetString( data, "attribute_type", string.Empty ) );
				Description = JsonParser.GetString( data, "description", string.Empty );
				// A missing "skill_effect_list" passes the null default into ParseList, which
				// returns an empty list for it.
				SkillEffectList = SkillAffect.ParseList( JsonParser.GetListDict( data, "skill_effect_list", null ) );
				SkillAliasType = JsonParser.ParseEnumDefault<SkillAliasTypeEnum>( JsonParser.GetString( data, "skill_alias_type", string.Empty ) );
				// The fallback is UNIT's name, so an absent "skill_scope" parses to UNIT rather
				// than to the enum's default.
				SkillScope = JsonParser.ParseEnumDefault<AnimationTypeEnum>( JsonParser.GetString( data, "skill_scope", AnimationTypeEnum.UNIT.ToString() ) );
				ImageId = JsonParser.GetString( data, "image_id", string.Empty );
				VoiceId = JsonParser.GetString( data, "voice_id", string.Empty );
				IsPackageDamage = JsonParser.GetBool( data, "is_package_damage", false );
				SpecialAction = JsonParser.ParseEnumDefault<SpecialActionEnum>( JsonParser.GetString( data, "special_action_type", string.Empty ) );
			}
		}

		#endregion Serialize
		public List<MasterSkillEffect> ListMasterSkillEffect
		{
			get
			{
				// A count mismatch means SkillEffectList was replaced by a list of another length,
				// so the cache is dropped. A replacement of the same length is not detected and
				// needs ResetRef. Ids that FindById cannot resolve also leave the cache shorter,
				// so this check then rebuilds it on every read.
				if (SkillEffectList != null && _listMasterSkillEffect != null && SkillEffectList.Count != _listMasterSkillEffect.Count)
				{
					_listMasterSkillEffect = null;
				}
					
				if (_listMasterSkillEffect == null)
				{
					_listMasterSkillEffect = new List<MasterSkillEffect>();
					CRUD<MasterSkillEffect> skillEffect = CRUDFactory.GetCRUDByModel<MasterSkillEffect>();
					if (SkillEffectList != null)
					{
						foreach (MasterSkill.SkillAffect id in SkillEffectList)
						{
							// Ids are stored as ints and converted to strings for the lookup. Ids
							// with no record are skipped, so the result may be shorter than
							// SkillEffectList.
							MasterSkillEffect target = skillEffect.FindById(id.Id.ToString());
							if (target != null)
							{
								_listMasterSkillEffect.Add(target);
							}
						}
					}
				}
				return _listMasterSkillEffect;
			}
		}
		public bool IsAttack
		{
			get
			{
				// Returns false when no effects resolve.
				foreach (MasterSkillEffect effect in ListMasterSkillEffect)
				{
					if (effect.IsAtkEffect)
					{
						return true;
					}
				}
				return false;
			}
		}
		/// <summary>
		/// すべての効果がステータス異常付与の場合
		/// ※スキル暗転演出用
		/// ※evilstatusの状態異常ごとの演出用
		/// </summary>
		public bool IsAddStatus
		{
			get
			{
				// The Count check matters because All returns true on an empty sequence, so a
				// skill with no effects would otherwise count as status-only.
				return ListMasterSkillEffect.Count > 0 && ListMasterSkillEffect.All(s => s.EffectType == EffectTypeEnum.ADD_STATE_EFFECT);
			}
		}
		/// <summary>
		/// ゴールドが一つでも発生する場合
		/// </summary>
		public bool IsAddGold
		{
			get
			{
				return ListMasterSkillEffect.Any(s => s.EffectType == EffectTypeEnum.ADD_GOLD);
			}
		}
		/// <summary>
		/// ステータス異常の表示
		/// </summary>
		public List<StatusTypeEnum> GetBadStatus
		{
			get
			{
				// Each ADD_STATE_EFFECT effect is expected to carry a non-null
				// MasterAddStateEffect. Distinct keeps one entry per status type.
				return ListMasterSkillEffect.Where(s => s.EffectType == EffectTypeEnum.ADD_STATE_EFFECT).Select(s => s.MasterAddStateEffect.StatusType).Distinct().ToList();
			}
		}
		public string StarRarity
		{
			get
			{
				string returnStr = string.Empty;
				// Adds one sprite tag per step of RarityType's numeric value; a value of 3 gives
				// three tags.
				for(int i = 0; i < (int)RarityType; i++)
				{
					returnStr += "<sprite=12>";
				}
				return returnStr;
			}
		}
		public int RarityTypeInt
		{
			get
			{
				return (int)RarityType;
			}
		}
		public List<int> Rarity
		{
			get
			{
				List<int> list = new List<int>();
				// Builds a list of 1s whose length equals RarityType's numeric value; for example,
				// 3 gives [1, 1, 1].
				for ( int i = 0; i < (int)RarityType; i++)
				{
					list.Add(1);
				}
				return list;
			}
		}
		/// <summary>
		/// スキル判定を生成するための文言
		/// </summary>
		public List<ScopeTypeEnum> EffectScopeList
		{
			get
			{
				// Built once from ListMasterSkillEffect and cleared only by ResetRef, so it is not
				// refreshed when the count check rebuilds the effect list.
				if (_effectScopeList == null)
				{
					// Holds one entry per resolved effect, in the same order, with duplicates
					// kept.
					_effectScopeList = ListMasterSkillEffect.Select(s => s.ScopeType).ToList();
				}
				return _effectScopeList;
			}
		}
		/// <summary>
		/// Clears both lazily built caches so the next read resolves effects again from the CRUD
		/// store.
		/// </summary>
		public void ResetRef()
		{
			_listMasterSkillEffect = null;
			_effectScopeList = null;
		}
	}
}
