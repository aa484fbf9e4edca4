/*
 * Component that holds a reference to one battle Player.
 */
using Gameprotobuf;
using UnityEngine;

namespace Battle {
	public class PlayerControl : BetterBehaviour {
		public Player player;
	}
}
