using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// The change of turn as the battle screen plays it: the moves of the player roulette bar
	/// (hide the last owner's, show the new owner's) and the turn banner (mine, another member's
	/// slot, or the enemy), with how long they take.
	/// </summary>
	public class TurnUI
	{
		/// <summary>
		/// One move of the roulette bar, started after delay and lasting time seconds.
		/// </summary>
		public class Control
		{
			public enum ControlEnum
			{
				Up,
				Down,
			}

			public ControlEnum controlEnum;
			public float delay;
			public float time;
			// The bar comes up on the local player's side.
			public bool isMine;

			public Control(ControlEnum controlEnum, float delay, float time, bool isMine)
			{
				this.controlEnum = controlEnum;
				this.delay = delay;
				this.time = time;
				this.isMine = isMine;
			}
		}

		/// <summary>
		/// Which turn banner plays: the local player's, another member's (by slot), or the enemy's;
		/// isBorder when the side changes and the turn order is shown over a dark layer.
		/// </summary>
		public class TurnAnim
		{
			public bool isMine;
			public int Slot;
			public bool isEnemy;
			public bool isBorder;

			public bool HasBanner
			{
				get { return isMine || Slot > 0 || isEnemy; }
			}
		}

		// Seconds one move of the roulette bar takes.
		public const float BAR_TIME = 0.5f;
		// Seconds the turn banner stays before the roulette starts.
		public const float BANNER_TIME = 1.5f;
		// Seconds the turn order is shown when the side changes.
		public const float BORDER_TIME = 1f;

		public List<Control> controls = new List<Control>();
		public TurnAnim turnAnim = new TurnAnim();

		/// <summary>
		/// True when anything moves or plays before the turn can be acted on.
		/// </summary>
		public bool IsHasTransition
		{
			get { return controls.Count > 0 || turnAnim.HasBanner || turnAnim.isBorder; }
		}

		/// <summary>
		/// Seconds until the roulette can be used: with iBar only the bar moves are counted (the
		/// roulette shows as soon as its bar is up); without, the banner and the turn order too.
		/// </summary>
		public float TimeUp(bool iBar = false)
		{
			float time = 0f;
			foreach (Control c in controls)
			{
				time += c.delay + c.time;
			}
			if (iBar)
			{
				return time;
			}
			if (turnAnim.HasBanner)
			{
				time += BANNER_TIME;
			}
			if (turnAnim.isBorder)
			{
				time += BORDER_TIME;
			}
			return time;
		}

		/// <summary>
		/// The change from lstTurn to turn. lstPlayer is the member whose bar is up now (null when
		/// the bar is down).
		/// </summary>
		public static TurnUI GenTurnUI(BattleControl battle, Turn turn, Turn lstTurn, Player lstPlayer)
		{
			TurnUI res = new TurnUI();
			CharacterControl charCtr = battle.teams.CharacterByCode(turn.character.code);
			Player owner = charCtr != null ? charCtr.Player : null;
			bool isEnemy = charCtr == null || charCtr.isEnemy;
			bool lastEnemy = lstTurn == null || lstTurn.character == null || lstTurn.info.team != battle.Mine.team;

			if (isEnemy)
			{
				if (lstPlayer != null && !lastEnemy)
				{
					res.controls.Add(new Control(Control.ControlEnum.Down, 0f, BAR_TIME, lstPlayer.IsMine));
				}
				res.turnAnim.isEnemy = true;
			}
			else
			{
				bool isMine = owner != null && owner.IsMine;
				if (lstPlayer == null || lastEnemy)
				{
					res.controls.Add(new Control(Control.ControlEnum.Up, 0f, BAR_TIME, isMine));
				}
				else if (owner != null && lstPlayer.Id != owner.Id)
				{
					res.controls.Add(new Control(Control.ControlEnum.Down, 0f, BAR_TIME, lstPlayer.IsMine));
					res.controls.Add(new Control(Control.ControlEnum.Up, 0f, BAR_TIME, isMine));
				}
				if (isMine)
				{
					res.turnAnim.isMine = true;
				}
				else if (owner != null && owner.Slot > 0)
				{
					res.turnAnim.Slot = owner.Slot;
				}
			}
			res.turnAnim.isBorder = lstTurn == null || lstTurn.info.team != turn.info.team;
			return res;
		}

		/// <summary>
		/// The bar after the local player takes over a member who left: it goes down and comes up
		/// again on the local side.
		/// </summary>
		public static List<Control> GenChangeCtr()
		{
			return new List<Control>
			{
				new Control(Control.ControlEnum.Down, 0f, BAR_TIME, false),
				new Control(Control.ControlEnum.Up, 0f, BAR_TIME, true),
			};
		}
	}
}
