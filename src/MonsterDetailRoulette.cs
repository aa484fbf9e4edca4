/*
 * Shows a character's active skills as roulette segments. RouletteSkill instances are pooled in
 * skillsIns, which grows to match the skill count; surplus instances are only hidden. SortSetting
 * places the skills one after another by giving each a cumulative start point, and each setup path
 * runs it again before refreshing a segment. Each path also reapplies the UI layer, so new
 * instances share it.
 */
using System.Collections.Generic;
using AppData;
using Battle;
using UnityEngine;



	public class MonsterDetailRoulette : MonoBehaviour
	{
		public void SetupSkills()
		{
			this.SetupSkillCoroutine();
		}

		private void SetupSkillCoroutine()
		{
			// Hiding every pooled segment first keeps leftovers beyond the current skill count
			// hidden.
			foreach (RouletteSkill rouletteSkill in this.skillsIns)
			{
				rouletteSkill.gameObject.SetActive(false);
			}
			if (this.skillsIns.Count < this.charater.activeSkills.Count)
			{
				int missingCount = this.charater.activeSkills.Count - this.skillsIns.Count;
				for (int i = 0; i < missingCount; i++)
				{
					RouletteSkill addedSkill = Object.Instantiate<RouletteSkill>(this.skillPrefabs, base.transform.position, Quaternion.identity);
					// Parenting without keeping world position, then zeroing localPosition,
					// centres each new segment on root.
					addedSkill.transform.SetParent(this.root.transform, false);
					addedSkill.transform.localPosition = Vector3.zero;
					this.skillsIns.Add(addedSkill);
					addedSkill.gameObject.SetActive(false);
				}
			}
			this.SortSetting(this.charater.activeSkills);
			for (int j = 0; j < this.charater.activeSkills.Count; j++)
			{
				this.skillsIns[j].gameObject.SetActive(true);
				this.skillsIns[j].SetUpSimple(this.charater.activeSkills[j]);
				this.skillsIns[j].Forcus(false);
			}
			GameUtil.SetLayer(base.gameObject, LayerMask.NameToLayer("UI"));
		}

		public void RefreshSkill(int index)
		{
			this.SortSetting(this.charater.activeSkills);
			if (index < this.charater.activeSkills.Count)
			{
				this.skillsIns[index].gameObject.SetActive(true);
				this.skillsIns[index].SetUpSimple(this.charater.activeSkills[index]);
			}
			GameUtil.SetLayer(base.gameObject, LayerMask.NameToLayer("UI"));
		}

		public void ChangeSkill(int index, MasterSkill skill)
		{
			if (index < this.charater.activeSkills.Count)
			{
				Skill skill2 = new Skill();
				skill2.masterSkill = skill;
				skill2.attribute = skill.AttributeType;
				// The new skill takes an integer share of 24 points: with 3 skills it gets 8, with
				// 5 it gets 4. Other skills keep their numPoint.
				skill2.numPoint = 24 / this.charater.activeSkills.Count;
				this.charater.activeSkills[index] = skill2;
				this.SortSetting(this.charater.activeSkills);
				this.skillsIns[index].gameObject.SetActive(true);
				this.skillsIns[index].SetUpSimple(this.charater.activeSkills[index]);
				this.skillsIns[index].Forcus(false);
			}
			GameUtil.SetLayer(base.gameObject, LayerMask.NameToLayer("UI"));
		}

		/// <summary>
		/// Example: numPoint values 8, 8, 8 give start points 0, 8, 16.
		/// </summary>
		public void SortSetting(List<Skill> skills)
		{
			int nextStartPoint = 0;
			for (int i = 0; i < skills.Count; i++)
			{
				Skill skill = skills[i];
				skill.startPoint = nextStartPoint;
				nextStartPoint += skill.numPoint;
			}
		}

		public Character charater;

		public RouletteSkill skillPrefabs;

		public List<RouletteSkill> skillsIns;

		public Transform root;
	}
