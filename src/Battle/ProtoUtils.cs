/*
 * Converts battle model objects to and from protobuf byte arrays, one pair of methods per message
 * kind: turns, full or simplified battles, plain strings, SyncRou data, fever-stop snapshots and
 * tutorial snapshots. Each GetBytes method converts the model to its BattleProto type and
 * serializes it. The reverse methods deserialize and then either build a model object or write the
 * values straight into an existing Battle. In simple mode, ToBattle can also compare the received
 * total HP effect with a local battle and write a trace when they differ.
 */
using System.Linq;
using System.Collections.Generic;
using BattleProto;
using Battle;

using System;
 
namespace Battle
{
  public static class ProtoUtils
  {

		#region Turn
        public static byte[] GetBytes(Turn turn)
        {
            var proto = turn.ConvertTurn();
            return BattleProto.Turn.SerializeToBytes(proto);
        }

		/// <summary>
		/// Takes the live battle because the conversion back from the proto needs it; the bytes are
		/// expected to come from GetBytes(Turn).
		/// </summary>
		public static Turn ToTurn(byte[] bytes,Battle battle)
		{
            var proto = BattleProto.Turn.Deserialize(bytes);
            return proto.ConvertTurn(battle);
		}
		#endregion

		#region Battle
		/// <summary>
		/// iSimple picks ConvertSimpleBattle over ConvertBattle. Both serialize as
		/// BattleProto.Battle, so the reader must pass the same flag to ToBattle to use the
		/// matching converter.
		/// </summary>
		public static byte[] GetBytes(Battle battle,bool iSimple = false)
		{
			var proto = iSimple ? battle.ConvertSimpleBattle() : battle.ConvertBattle();
			return BattleProto.Battle.SerializeToBytes(proto);
		}

		/// <summary>
		/// In simple mode the result comes from ConvertSimpleBattle, which is handed the existing
		/// battle src. In full mode src is ignored and ConvertBattle builds the battle from the
		/// proto alone.
		/// </summary>
		public static Battle ToBattle(byte[] bytes,bool iSimple=false,Battle src=null)
		{
			var proto = BattleProto.Battle.Deserialize(bytes);
			if (iSimple) {
                // The divergence trace is written only when async logging is on, src is given and
                // the received TotalHpEffect differs from src's. The battle is returned in every
                // case.
                if (AppData.GameSetting.IsLogBattleAsyn() && src != null)
                {
                    if (proto.TotalHpEffect != src.TotalHpEffect)
                    {
                        // A full, not simple, snapshot of the local battle, stored in the trace
                        // next to the received data.
                        var pros = ProtoUtils.GetBytes(src);
                        string actionCheck = String.Empty;
                        try
                        {
                            // Flattens safeReceiveMsg into one comma-separated string: each key
                            // followed by every element of its value array, so key K with values
                            // [a, b] adds "K,a,b,".
                            var list = Ref.Battle().networkView.network.safeReceiveMsg;
                            foreach (var item in list)
                            {
                                actionCheck += item.Key;
                                actionCheck += ",";
                                for (int i = 0; i < item.Value.Length; i++)
                                {
                                    actionCheck += item.Value[i];
                                    actionCheck += ","; 
                                }
                            }

                            var prosAllActionReceive = BattleProto.ActionCheckPoint.SerializeToBytes(new ActionCheckPoint()
                            {
                                Action = Ref.Battle().networkView.network.AllActions
                            });

                            // The trace carries the local battle, its room id, the count of saved
                            // messages and both serialized payloads. Any exception inside this try
                            // is swallowed by the empty catch, so trace writing does not stop
                            // ToBattle from returning.
                            ActionWriter.InitWithAction(
                              new BattleTraceInfoAction(BattleTraceInfoAction.LogTypeEnum.ASYNCHRONOUS, src,
                              src.BattleResult.RoomId, Ref.Battle().networkView.network.saveMsgs.Count,
                              pros, prosAllActionReceive,
                              actionCheck)
                              ).Write();
                        }
                        catch
                        { }
                    }
                }
				return proto.ConvertSimpleBattle(src);
			}
				
			return proto.ConvertBattle();
		}
		#endregion

		#region Msg
		/// <summary>
		/// Wraps a bare string in a Msg proto so it travels in the same byte format as the other
		/// messages; ToString unwraps it.
		/// </summary>
		public static byte[] GetBytes(string value)
		{
			var proto = new BattleProto.Msg(){Str = value};
			return BattleProto.Msg.SerializeToBytes(proto);
		}

		public static string ToString(byte[] bytes)
		{
			return BattleProto.Msg.Deserialize(bytes).Str;
		}
		#endregion

		#region SyncRou

		/// <summary>
		/// SyncRou is already a proto type, so these two methods only serialize and deserialize
		/// with no model conversion.
		/// </summary>
		public static byte[] GetBytes(BattleProto.SyncRou value)
		{
			return BattleProto.SyncRou.SerializeToBytes(value);
		}

		public static BattleProto.SyncRou ToRouData(byte[] bytes)
		{
			return BattleProto.SyncRou.Deserialize(bytes);
		}
		#endregion
		#region FeverStop
		/// <summary>
		/// Records code and hp for each character that battle.Characters returns for the enemy team
		/// of battle.Mine's team, with both flags passed as true. It also records fever gold, the
		/// hit count and the current turn.
		/// </summary>
		public static byte[] GetBytesFeverStop(Battle battle,int hit)
		{
			BattleProto.FeverStop proto = new BattleProto.FeverStop();
			proto.Characters = new List<SimpleCharacter>();
			battle.Characters(battle.Mine.team.EnemyTeam (),true, true).ForEach(c =>
				{
					var pro = new BattleProto.SimpleCharacter()
					{
						Code = c.code,
						Hp = c.hp
					};
					proto.Characters.Add(pro);
				});
			proto.FeverGold = battle.FeverGold;
			proto.Hit = hit;
			proto.Turn = battle.curTurn.ConvertTurn ();
			return BattleProto.FeverStop.SerializeToBytes(proto);
		}

		/// <summary>
		/// Applies the snapshot to the given battle in place: hp is set on each character found by
		/// code, and codes with no match are skipped. curTurn and FeverGold are then replaced, and
		/// the proto is returned so the caller can read fields such as Hit.
		/// </summary>
		public static BattleProto.FeverStop ToBattleFeverStop(byte[] bytes,Battle battle)
		{
			var proto = BattleProto.FeverStop.Deserialize(bytes);
			foreach (var pr in proto.Characters)
			{
				var ch = battle.CharacterByCode(pr.Code);
				if (ch != null)
				{
					ch.hp = pr.Hp;
				}
			}
			battle.curTurn = proto.Turn.ConvertTurn(battle);
			battle.FeverGold = proto.FeverGold;
			return proto;
		}
		#endregion
		#region Tutorial
		public static byte[] GetBytesTuto(Battle battle)
		{
			BattleProto.Tutorial proto = new BattleProto.Tutorial();
			proto.Characters = new List<SimpleCharacter>();
			// Characters come from the battle argument, but the team that selects them comes from
			// the battle control held in Ref, Ref.Battle().MyTeam().
			battle.Characters(Ref.Battle().MyTeam (),true, true).ForEach(c =>
				{
					var pro = new BattleProto.SimpleCharacter()
					{
						Code = c.code,
						Hp = c.hp,
						NumTurn = c.CurrentTurnNum
					};
					proto.Characters.Add(pro);
				});
			proto.FeverGold = battle.FeverGold;
		    // Drop rewards are converted element by element with
		    // LanbetoProtoBufUltis.ConvertReward through ConvertList.
		    proto.Rewards = battle.lstDropReward.ConvertList<CommonObj.Reward, BattleProto.Reward>(LanbetoProtoBufUltis.ConvertReward);
			return BattleProto.Tutorial.SerializeToBytes(proto);
		}

		/// <summary>
		/// Writes into Ref.Battle().model instead of building a new Battle and returns that same
		/// model. From each character entry only NumTurn is applied, then FeverGold and the drop
		/// reward list are replaced.
		/// </summary>
		public static Battle ToBattleTuto(byte[] bytes)
		{
			var battle = Ref.Battle().model;
			var proto = BattleProto.Tutorial.Deserialize(bytes);
			foreach (var pr in proto.Characters)
			{
				var ch = battle.CharacterByCode(pr.Code);
				if (ch != null)
				{
					ch.CurrentTurnNum = pr.NumTurn;
				}
			}
			battle.FeverGold = proto.FeverGold;
            battle.lstDropReward = proto.Rewards.ConvertList<BattleProto.Reward, CommonObj.Reward>(LanbetoProtoBufUltis.ConvertReward);
			return battle;
		}
		#endregion
  }
    
}
