/*
 * Holds one battle skill built from a master skill record. CreateFrom makes a new instance and
 * calls Init, which stores the record and damage factor, takes the attribute from the record and
 * starts an empty status list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// スキルデータ
	/// </summary>
	[System.Serializable]
	public class Skill
	{
		public string name;

		//属性
		public AttributeTypeEnum attribute;

		public AppData.MasterSkill masterSkill;
		/// <summary>
		/// The 0–23 limit on both point fields applies in the Inspector only; code can still assign
		/// other values.
		/// </summary>
		[Range(0, 23)]
		public int numPoint;
		[Range(0, 23)]
		public int startPoint;

		public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat damageFactor = 1f;

		public List<StatusTypeEnum> skillStatus = new List<StatusTypeEnum>();

		public void Init(AppData.MasterSkill masterSkill, float damageFactor)
		{
			this.masterSkill = masterSkill;
			this.damageFactor = damageFactor;

			// attribute
			attribute = masterSkill.AttributeType;

			skillStatus = new List<StatusTypeEnum>();
		}

		public static Skill CreateFrom(AppData.MasterSkill masterSkill, float damageFactor)
		{
			var newSkill = new Skill();
			newSkill.Init(masterSkill, damageFactor);
			return newSkill;
		}
	}
}
