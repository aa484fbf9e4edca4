using Gameprotobuf;
using BattleProto;

namespace Battle
{
	/// <summary>
	/// One member of a battle: a room member (built from its PlayerDto), the local player, or an
	/// NPC/bot that the AI plays. Keeps its side, connection state and timeout warnings.
	/// </summary>
	public class Player
	{
		PlayerDto _dto;
		PlayerData _data;

		public string Id { get; set; }
		public string Name { get; set; }
		public bool Master { get; set; }
		public int Slot { get; set; }
		public TeamEnum team { get; set; }
		public bool IsMine { get; set; }
		public bool IsNpc { get; set; }
		public bool IsConnecting { get; set; }
		// Set when the member was made to leave (too many timeouts) rather than leaving itself.
		public bool IsForceInterrupt { get; set; }
		// Timeouts so far, and the segment of the last one.
		public int nWarning { get; set; }
		public int segmentWarning { get; set; }

		/// <summary>
		/// The room member this player stands for. Setting it copies id, name, host flag, slot,
		/// side and bot flag, and drops the cached custom data.
		/// </summary>
		public PlayerDto Dto
		{
			get { return _dto; }
			set
			{
				_dto = value;
				_data = null;
				if (value != null)
				{
					Id = value.Id;
					Name = value.Name;
					Master = value.Master;
					Slot = (int)value.Slot;
					team = value.Team == PlayerTeam.TeamB ? TeamEnum.TeamB : TeamEnum.TeamA;
					IsNpc = value.Bot;
				}
			}
		}

		/// <summary>
		/// The member's custom data, read from the room member's bytes on first use.
		/// </summary>
		public PlayerData Data
		{
			get
			{
				if (_data == null && _dto != null && _dto.CustomData != null)
				{
					_data = PlayerData.Deserialize(_dto.CustomData);
				}
				return _data;
			}
			set { _data = value; }
		}

		public bool isBot
		{
			get { return _dto != null ? _dto.Bot : IsNpc; }
		}

		// Boost items the member brought to the room (arena results report it).
		public int BoostItem
		{
			get { return _dto != null ? _dto.BoostItem : 0; }
		}

		public static Player Create(PlayerDto dto, bool isMine, bool isConnecting, bool isNpc)
		{
			return new Player
			{
				Dto = dto,
				IsMine = isMine,
				IsConnecting = isConnecting,
				IsNpc = isNpc,
			};
		}
	}
}
