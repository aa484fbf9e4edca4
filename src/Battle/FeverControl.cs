using System;
using System.Collections.Generic;
using System.Linq;
using AppData;
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// The fever turn: for feverTime seconds the fevered fighter strikes again and again, one
	/// hit each time the roulette stop is pressed (or every autoInterval seconds when nobody is
	/// pressing: an NPC, auto play, another member's turn). Each hit is one of its attack skills,
	/// played with the game's own rules (BattleLogic.SkillUtils on the fever turn) and shown as
	/// a fever effect. The turn ends when the time is up or no opponent is left; then the hit
	/// count is kept and the battle goes on with the next turn.
	/// </summary>
	public class FeverControl : MonoBehaviour
	{
		public BattleControl battle;
		public Action triggerOnFinish;

		// Seconds the fever lasts.
		public float feverTime = 5f;
		// Seconds between hits when nobody presses.
		public float autoInterval = 0.5f;
		// Shortest gap between two hits.
		public float minInterval = 0.15f;

		Battle model;
		Turn turn;
		CharacterControl charCtr;
		List<Skill> attackSkills = new List<Skill>();
		System.Random random;
		float timeLeft;
		float sinceHit;
		int hit;
		bool isRunning;
		bool isPause;
		bool pressed;

		/// <summary>
		/// Starts the fever turn _turn of _model.
		/// </summary>
		public void Active(Battle _model, Turn _turn)
		{
			model = _model;
			turn = _turn;
			hit = 0;
			timeLeft = feverTime;
			sinceHit = 0f;
			pressed = false;
			isPause = false;
			random = new System.Random(BattleLogic.GetRandomSeed(model, BattleSeed.DEFAULT));
			turn.info.skillType = SkillTypeEnum.None;
			charCtr = battle != null && turn.character != null ? battle.teams.CharacterByCode(turn.character.code) : null;
			attackSkills = turn.character == null ? new List<Skill>()
				: turn.character.activeSkills.Where(s => s.masterSkill != null && !s.masterSkill.IsMiss && s.masterSkill.IsAttack).ToList();
			gameObject.SetActive(true);
			if (battle != null && battle.battleUI != null && battle.battleUI.playerRoulette != null)
			{
				battle.battleUI.playerRoulette.OnStopAction = OnStop;
			}
			isRunning = attackSkills.Count > 0;
			if (!isRunning)
			{
				Finish();
			}
		}

		/// <summary>
		/// The roulette stop during the fever (the player roulette's stop button): one more hit.
		/// </summary>
		void OnStop()
		{
			if (isRunning && !isPause)
			{
				pressed = true;
			}
		}

		public void SetPause(bool pause)
		{
			isPause = pause;
		}

		/// <summary>
		/// The sound of a fever hit's effect, from its master effect.
		/// </summary>
		public void PlaySkillEffectSound(MasterSkillEffect masterSkillEffect)
		{
			if (masterSkillEffect != null && !string.IsNullOrEmpty(masterSkillEffect.SoundEffectId))
			{
				AutoDestroySound.Play(masterSkillEffect.SoundEffectId, transform);
			}
		}

		void Update()
		{
			if (!isRunning || isPause)
			{
				return;
			}
			float dt = Time.deltaTime;
			timeLeft -= dt;
			sinceHit += dt;
			bool isManual = charCtr != null && charCtr.Player != null && charCtr.Player.IsMine && !charCtr.Player.IsNpc
				&& (battle.battleUI == null || !battle.battleUI.isAutoOn);
			if (sinceHit >= minInterval && (pressed || (!isManual && sinceHit >= autoInterval)))
			{
				pressed = false;
				sinceHit = 0f;
				DoHit();
			}
			if (timeLeft <= 0f || model.Characters(turn.info.team.EnemyTeam()).Count == 0)
			{
				isRunning = false;
				Finish();
			}
		}

		/// <summary>
		/// One hit: an attack skill of the fighter (the battle's own random choice), its results
		/// by the rules, then shown.
		/// </summary>
		void DoHit()
		{
			turn.useSkill = attackSkills[random.Next(attackSkills.Count)];
			turn.targetEnemy = null;
			turn.effects.Clear();
			hit++;
			BattleLogic.SkillUtils(model, turn, BattleLogic.Skill, BattleLogic.DoSkill, null, null, (m, t) =>
			{
				if (battle != null && battle.battleUI != null && charCtr != null)
				{
					battle.battleUI.ShowSkillEffect(charCtr, t);
				}
			});
		}

		void Finish()
		{
			BattleService.UpdateFeverHit(model, turn, hit);
			if (battle != null && battle.battleUI != null && battle.battleUI.playerRoulette != null && battle.battleUI.playerRoulette.OnStopAction == (Action)OnStop)
			{
				battle.battleUI.playerRoulette.OnStopAction = null;
			}
			Action finish = triggerOnFinish;
			triggerOnFinish = null;
			if (finish != null)
			{
				finish();
			}
			gameObject.SetActive(false);
			if (battle != null)
			{
				battle.OnFinish(turn);
			}
		}
	}
}
