/*
 * Grants a master reward record to the player and records what was granted. ReceiveReward loads
 * the reward and refuses it when the stamina it adds would pass the UI cap. It then hands each
 * item kind to its own Receive method in a fixed order (monsters, jewels, materials, tickets,
 * stamp, title, gacha tickets, select tickets), stopping at the first FAIL. After that it adds the
 * currency amounts to UserInfo in one update. It then writes per-item action records and one
 * aggregated source event with before-balances. The Receive methods are public and virtual, so
 * callers can also use them on their own lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using AppData;
using GarveTec;
using static CommonObj;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Keeps the CRUD handles and services it needs in fields, filled once by Init, so the Receive
/// methods can run without looking them up again per call.
/// </summary>
public class Gamerewardservice : DomainService<MasterGameReward>, BriteLix.IService {

  private CRUD<UserInfo> userInfoCrud;
  private CRUD<MasterMonster> monsterCrud;
  private CRUD<MasterMaterial> materialCrud;
  private CRUD<MasterSkillJewel> jewelCrud;
  /// <summary>
  /// Used only to fetch the achievement record at the start of ReceiveReward.
  /// </summary>
  private AchievementService achievementService;
  /// <summary>
  /// Shared state written by ReceiveReward on every call, before the reward lookup, and read later
  /// in the same call when gold is credited.
  /// </summary>
  private UserAchievementWrapper userAchievement;

  /// <summary>
  /// Construction and Init are the only places the fields are assigned; a method called before Init
  /// would see null handles.
  /// </summary>
  public Gamerewardservice() {
    Init();
  }

  /// <summary>
  /// Init can be called again to refresh every handle, including the base-class crud used by
  /// ReceiveReward, isHaveDiamond and isHaveGold.
  /// </summary>
  public void Init() {
    // 最初にCRUDのインスタンスを取得しておく
    crud = CRUDFactory.GetCRUDByModel<MasterGameReward>();
    
    userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo> ();
    monsterCrud = CRUDFactory.GetCRUDByModel<MasterMonster> ();
    materialCrud = CRUDFactory.GetCRUDByModel<MasterMaterial> ();
    jewelCrud = CRUDFactory.GetCRUDByModel<MasterSkillJewel> ();
    achievementService = SF.Get<AchievementService> ();
  }

  /// <summary>
  /// Returns SUCCESS only when every step succeeded. A FAIL from any step returns that step's
  /// result at once, and items granted by earlier steps stay granted. isCheckFull is passed only to
  /// the monster and jewel steps. isSpecialShop skips the stamina pre-check, and missionId is
  /// logged only for MISSION_REWARD.
  /// </summary>
  public BusinessResult ReceiveReward (string rewardId, bool isCheckFull = false, ActionLogType sourceType = ActionLogType.MISSION_REWARD, string missionId = "", bool isSpecialShop = false) {
        BusinessResult businessResult = new BusinessResult ();

        // クエリ発行
        MasterGameReward rewardInfo = crud.FindByIdFromDB (rewardId);

        // Fetched before the null check, so even a missing reward replaces the field's previous
        // value.
        userAchievement = achievementService.FindOne();

        //クエリ発行され、なかった場合、終了
        if (rewardInfo == null) {
            // Nothing has been granted or logged yet on this path.
            businessResult.errorCode = BusinessResult.ERROR_CODE_REWARD_NOT_FOUND;
            businessResult.errorMessage = BusinessResult.ERROR_MESSAGE_REWARD_NOT_FOUND;
            businessResult.result = BusinessResult.FAIL;
            return businessResult;
        }

        // Any exception here, for example a null UserInfo, is caught and logged, and the method
        // carries on granting. The stamina cap is then kept only by the clamp further down.
        try {

          UserInfo userInfo = userInfoCrud.FindOne();
          if (!isSpecialShop) {
            // The request is rejected before anything is granted. For example, if the cap were
            // 200, a stamina of 190 plus StaminaAdd 20 gives 210, so it fails with FULL_STAMINA. A
            // reward with StaminaAdd 0 or below always passes, even when the player is already
            // over the cap.
            if ((int)userInfo.Stamina + rewardInfo.StaminaAdd > GameDefine.MAX_VALUE_STAMINA_FOR_UI 
              && rewardInfo.StaminaAdd > 0) {
              businessResult.errorCode = BusinessResult.ERROR_CODE_FULL_STAMINA;
              businessResult.errorMessage = BusinessResult.ERROR_MESSAGE_FULL_STAMINA;
              businessResult.result = BusinessResult.FAIL;
              return businessResult;
            }
          }
        } catch {
          Logger.Log ("Logic Full Stamina", string.Empty, string.Empty);
        }

        // モンスター
        businessResult = ReceiveMonster(rewardInfo.MonsterList.ConvertAll(s => new Reward(){RewardType=RewardTypeEnum.MONSTER, MonsterId = s.Id, Num = s.Num}), isCheckFull);
        // Each list is converted to Reward objects carrying only type, id and count; every later
        // step follows the same check-and-return pattern.
        if( businessResult.result == BusinessResult.FAIL )
        {
            return businessResult;
        }

        // 珠
        businessResult = ReceiveJewel(rewardInfo.JewelList.ToDictionary(k=>k.Id, v=>v.Num), isCheckFull);
        // JewelList, MaterialList and QuestTicketList are turned into dictionaries keyed by Id. An
        // Id repeated within one list makes ToDictionary throw ArgumentException, so Ids must be
        // unique per list.
        if( businessResult.result == BusinessResult.FAIL )
        {
            return businessResult;
        }

        // 素材
        businessResult = ReceiveMaterial(rewardInfo.MaterialList.ToDictionary(k=>k.Id, v=>v.Num));
        if( businessResult.result == BusinessResult.FAIL )
        {
            return businessResult;
        }

        // チケット
        businessResult = ReceiveTicket(rewardInfo.QuestTicketList.ToDictionary(k=>k.Id, v=>v.Num));
        if( businessResult.result == BusinessResult.FAIL )
        {
            return businessResult;
        }

        // スタンプ
        if (!string.IsNullOrEmpty(rewardInfo.StampId) && !rewardInfo.StampId.Equals("0")){
            // An empty StampId or "0" means the reward has no stamp, and this step is skipped.
            businessResult = ReceiveStamp(rewardInfo.StampId);

            if (businessResult.result == BusinessResult.FAIL) {
                return businessResult;
            }
        }

        // 商号の獲得
        SF.Get<UserShougouService>().Save(rewardInfo.ShougoId, 1);  // 1で固定

        // 召喚チケット
        if (rewardInfo.MasterTicketGacha != null && rewardInfo.MasterTicketGacha.Count > 0) {
            // Each ticket is handled separately, and the first FAIL returns. Tickets already
            // played or sent stay in effect.
            foreach (MasterTicketGacha masterTicketGacha in rewardInfo.MasterTicketGacha) {
            // ヒーロー挑戦クリアティア報酬、ranking処分、修行場処分は、プレゼントに
                if (sourceType == ActionLogType.HERO_CHALLENGE_SCORE_REWARD ||
                    sourceType == ActionLogType.ARENA_POINT_REWARD ||
                    sourceType == ActionLogType.ARENA_TRAINING_REWARD) {
                    // For these three sources the ticket goes to the gift box instead of being
                    // played now.
                    businessResult = ReceiveGachaTicketBySendGift(masterTicketGacha, rewardInfo);
                }
                else {
                    // Plays the ticket's gacha immediately; the returned result carries
                    // playGachaResult on success.
                    businessResult = ReceiveGachaTicket(masterTicketGacha.Id);
                }

                if (businessResult.result == BusinessResult.FAIL) {
                    return businessResult;
                }
            }
        }

        // モンスター切符
        if (rewardInfo.MasterSelectTicket != null && rewardInfo.MasterSelectTicket.Count > 0) {
            // Select tickets are always sent to the gift box, whatever the sourceType.
            foreach (MasterSelectTicket masterSelectTicket in rewardInfo.MasterSelectTicket) {
                businessResult = ReceiveSelectTicket(masterSelectTicket, rewardInfo);

                if (businessResult.result == BusinessResult.FAIL) {
                    return businessResult;
                }
            }
        }

        // UserInfo
        UserInfo userInfo2 = userInfoCrud.FindOne ();
        // UserInfo is read again after all item steps have run; all currency fields below are
        // changed on this one object and saved by a single Update.
        userInfo2.SetDiamondFree ((long)userInfo2.DiamondFree + rewardInfo.Diamond);
        userInfo2.Gold += rewardInfo.Gold;
        // Adds the gold to the record fetched at the start; nothing in this method saves that
        // record.
        userAchievement.TotalGoldAcquired += rewardInfo.Gold;
        userInfo2.FriendPoint += rewardInfo.FriendPoint;
        userInfo2.EvraRioPoint += rewardInfo.EvraRioPoint;
        userInfo2.RareMedal += rewardInfo.RareMedal;
        userInfo2.ArenaMedal += rewardInfo.ArenaMedal;
        userInfo2.ArenaBoostItem += rewardInfo.ArenaBoostItem;
        userInfo2.HeroesChallengeMedal += rewardInfo.HeroesChallengeMedal;
        userInfo2.HeroesChallengeResetMedicine += rewardInfo.HeroesChallengeResetMedicine;

        // Staminaの増加(全回復を超える場合は、全回復をセットしておく)
        userInfo2.Stamina += rewardInfo.StaminaAdd;
        // Reached only when the pre-check was skipped by isSpecialShop or threw. For example, with
        // a cap of 200, a stamina of 190 plus 20 is stored as 200.
        if ((int)userInfo2.Stamina > GameDefine.MAX_VALUE_STAMINA_FOR_UI) {
          userInfo2.Stamina = GameDefine.MAX_VALUE_STAMINA_FOR_UI;
        }
        // From here on, userInfo2 holds post-reward balances, which the before-balance fields
        // below rely on.
        userInfoCrud.Update (userInfo2);

        // Write Log
        WriteLogReward(rewardInfo, sourceType);
        UserDataSyncService.SyncForLogic (DataLogicType.RECEIVED_GIFT);
        var sourceBuilder = new SourceBuilder ();
        IList<SourceBuilder.SourceEntity> lstSource = new List<SourceBuilder.SourceEntity> ();

        // Diamond and gold entries are added even when their amounts are zero, so lstSource is
        // never empty; every other currency is added only when positive.
        DiamondGoldLog diaFreeLog = new DiamondGoldLog(TypeLogEnum.SOURCE, EntityTypeEnum.DIAMOND_FREE, rewardInfo.Diamond, sourceType.ToString());
        DiamondGoldLog goldLog = new DiamondGoldLog(TypeLogEnum.SOURCE, EntityTypeEnum.GOLD, rewardInfo.Gold, sourceType.ToString());
        lstSource.Add (diaFreeLog.GetSource ());
        lstSource.Add (goldLog.GetSource ());

        if (rewardInfo.FriendPoint > 0) {
          // Each entry pairs a short key with the entity type name, amount and source, and is then
          // given a readable entity name.
          SourceBuilder.SourceEntity sourceEntity = new SourceBuilder.SourceEntity ("fp", 
                                                                                    EntityTypeEnum.FRIEND_POINT.ToString(), 
                                                                                    rewardInfo.FriendPoint, 
                                                                                    sourceType.ToString());
          sourceEntity.SetEntityName("FriendPoint");
          lstSource.Add(sourceEntity);
        }
        if (rewardInfo.EvraRioPoint > 0) {
          SourceBuilder.SourceEntity sourceEntity = new SourceBuilder.SourceEntity ("wwp",
                                                                                    EntityTypeEnum.EVRARIO_POINT.ToString(), 
                                                                                    rewardInfo.EvraRioPoint, 
                                                                                    sourceType.ToString());
          sourceEntity.SetEntityName("EvrarioPoint");
          lstSource.Add(sourceEntity);
        }
        if (rewardInfo.RareMedal > 0) {
          SourceBuilder.SourceEntity sourceEntity = new SourceBuilder.SourceEntity ("medal",
                                                                                    EntityTypeEnum.MEDAL.ToString(), 
                                                                                    rewardInfo.RareMedal, 
                                                                                    sourceType.ToString());
          sourceEntity.SetEntityName("Medal");
          lstSource.Add(sourceEntity);
        }
        if (rewardInfo.ArenaMedal > 0) {
          SourceBuilder.SourceEntity sourceEntity = new SourceBuilder.SourceEntity ("a_medal",
                                                                                    EntityTypeEnum.ARENA_MEDAL.ToString(),
                                                                                    rewardInfo.ArenaMedal, 
                                                                                    sourceType.ToString());
          sourceEntity.SetEntityName("ArenaMedal");
          lstSource.Add(sourceEntity);
        }
        if (rewardInfo.ArenaBoostItem > 0) {
          SourceBuilder.SourceEntity sourceEntity = new SourceBuilder.SourceEntity ("a_b_item",
                                                                                    EntityTypeEnum.BOOST_ITEM.ToString(),
                                                                                    rewardInfo.ArenaBoostItem, 
                                                                                    sourceType.ToString());
          sourceEntity.SetEntityName("BoostItem");
          lstSource.Add(sourceEntity);
        }
        if (rewardInfo.HeroesChallengeMedal > 0) {
          SourceBuilder.SourceEntity sourceEntity = new SourceBuilder.SourceEntity ("h_c_medal",
                                                                                    EntityTypeEnum.HEROES_CHALLENGE_MEDAL.ToString(),
                                                                                    rewardInfo.HeroesChallengeMedal, 
                                                                                    sourceType.ToString());
          sourceEntity.SetEntityName("HeroesChallengeMedal");
          lstSource.Add(sourceEntity);
        }
        if (rewardInfo.HeroesChallengeResetMedicine > 0) {
          SourceBuilder.SourceEntity sourceEntity = new SourceBuilder.SourceEntity ("h_c_reset_medicine",
                                                                                    EntityTypeEnum.HEROES_CHALLENGE_RESET_MEDICINE.ToString(),
                                                                                    rewardInfo.HeroesChallengeResetMedicine, 
                                                                                    sourceType.ToString());
          sourceEntity.SetEntityName("HeroesChallengeResetMedicine");
          lstSource.Add(sourceEntity);
        }
        
        // Item entries are appended after the currencies; each call looks up the kind-specific log
        // entry and adds it to lstSource.
        rewardInfo.MaterialList.ForEach (s => {
          WriteLogSource (RewardTypeEnum.MATERIAL, s.Id, s.Num, lstSource, sourceType);
        });
        rewardInfo.MonsterList.ForEach (s => {
          WriteLogSource (RewardTypeEnum.MONSTER, s.Id, s.Num, lstSource, sourceType);
        });
        rewardInfo.QuestTicketList.ForEach (s => {
          WriteLogSource (RewardTypeEnum.TICKET, s.Id, s.Num, lstSource, sourceType);
        });
        rewardInfo.JewelList.ForEach (s => {
          WriteLogSource (RewardTypeEnum.JEWEL, s.Id, s.Num, lstSource, sourceType);
        });
        if (rewardInfo.MasterTicketGacha != null)
        rewardInfo.MasterTicketGacha.ForEach (s => {
          WriteLogSource (RewardTypeEnum.GACHA_TICKET, s.Id, 1, lstSource, sourceType);
        });
        // The minimized list goes into the event, while the counts below are still taken from the
        // full lstSource.
        sourceBuilder.AppendEntities (EntityUtil.MinimizeList (lstSource));

        // The balance passed in is the post-reward value. With Gold now 1500 and goldNum 500,
        // NumberBeforeEvent gets (1500, 500, SOURCE).
        int goldNum = EntityUtil.NumberChange (EntityTypeEnum.GOLD, lstSource);
        if (goldNum > 0) {
          sourceBuilder.Append ("gold_num", goldNum);
          // The long balance is narrowed to int before the call.
          sourceBuilder.Append ("gold_before_balance", EntityUtil.NumberBeforeEvent((int)(long)userInfo2.Gold, goldNum, TypeLogEnum.SOURCE));
        }

        int diaFNum = EntityUtil.NumberChange (EntityTypeEnum.DIAMOND_FREE, lstSource);
        if (diaFNum > 0) {
          sourceBuilder.Append ("diaF_num", diaFNum);
          sourceBuilder.Append ("diaF_before_balance", EntityUtil.NumberBeforeEvent((int)(long)userInfo2.DiamondFree, diaFNum, TypeLogEnum.SOURCE));
        }

        int medalNum = EntityUtil.NumberChange (EntityTypeEnum.MEDAL, lstSource);
        if (medalNum > 0) {
          sourceBuilder.Append ("medal_num", medalNum);
          sourceBuilder.Append ("medal_before_balance", EntityUtil.NumberBeforeEvent(userInfo2.RareMedal, medalNum, TypeLogEnum.SOURCE));
        }

        int ticketNum = EntityUtil.NumberChange (EntityTypeEnum.TICKET, lstSource);
        if (ticketNum > 0) {
          // The count is taken after ReceiveTicket has already inserted the new tickets, which
          // matches the post-reward balances used above.
          int numTicket = SF.Get<TicketService> ().CountAllTicket ();
          sourceBuilder.Append ("ticket_num", ticketNum);
          sourceBuilder.Append ("ticket_before_balance", EntityUtil.NumberBeforeEvent(numTicket, ticketNum, TypeLogEnum.SOURCE));
        }

        int numNo12Material = EntityUtil.NumberChangeMaterial12 (lstSource);
        if (numNo12Material > 0) {
          // The material count is queried after ReceiveMaterial ran, like the ticket count.
          int numMaterialNo12 = SF.Get<MaterialService> ().GetUserMaterialCount("12");
          sourceBuilder.Append ("mat12_num", numNo12Material);
          sourceBuilder.Append ("mat12_before_balance", EntityUtil.NumberBeforeEvent(numMaterialNo12, numNo12Material, TypeLogEnum.SOURCE));
        }

        // Monster-specific custom parameters built from the entries are appended key by key.
        var dictMonsterSourceCustom = EntityUtil.ListDictMonsterSourceCustomParams (lstSource);

        foreach (var item in dictMonsterSourceCustom) {
          sourceBuilder.Append (item.Key, item.Value);
        }

        if (ActionLogType.MISSION_REWARD == sourceType) {
          sourceBuilder.Append ("mission_id", missionId);
        }
        // All returns true only if every entry is null, and the event is then skipped; a single
        // non-null entry is enough to send it.
        if (!lstSource.All (s => s == null)) {
          // Check source entity all is null	              
          LANBETOLog.LogEvent (sourceBuilder);
        }

        // businessResult is still the object returned by the last step that ran, so it may carry
        // that step's data. For example, it holds playGachaResult when the last step was
        // ReceiveGachaTicket, but not when select tickets followed.
        businessResult.result = BusinessResult.SUCCESS;
        return businessResult;
    }

    /// <summary>
    /// Adds one log entry to lstSourceControl for material, monster, jewel or ticket rewards and
    /// nothing for any other type. Materials and monsters go through their master records so the
    /// log classes can build the entry; jewels and tickets are built from the raw Id.
    /// </summary>
    private void WriteLogSource(RewardTypeEnum rewardType, string Id, long Num, IList<SourceBuilder.SourceEntity> lstSourceControl, ActionLogType sourceType) {
      if (RewardTypeEnum.MATERIAL == rewardType) {
        // FindById is given the Id as stored in the reward; its result is passed straight to the
        // log constructor.
        MaterialLog materialLog = new MaterialLog (TypeLogEnum.SOURCE, materialCrud.FindById (Id), Num, sourceType.ToString ());
        lstSourceControl.Add (materialLog.GetSource ());
      } else if (RewardTypeEnum.MONSTER == rewardType) {
        MonsterLog monsterLog = new MonsterLog (TypeLogEnum.SOURCE, monsterCrud.FindById (Id), Num, sourceType.ToString ());
        lstSourceControl.Add (monsterLog.GetSource ());
      } else if (RewardTypeEnum.JEWEL == rewardType) {
        SourceBuilder.SourceEntity sourceEntity = new SourceBuilder.SourceEntity (Id,
                                              EntityTypeEnum.SKILL_JEWEL.ToString(), 
                                               Num, 
                                              sourceType.ToString ());
        lstSourceControl.Add (sourceEntity);
      } else if (RewardTypeEnum.TICKET == rewardType) {
        SourceBuilder.SourceEntity sourceEntity = new SourceBuilder.SourceEntity (Id,
                                              EntityTypeEnum.TICKET.ToString(), 
                                              Num, 
                                              sourceType.ToString ());
        lstSourceControl.Add (sourceEntity);
      }
    }

    /// <summary>
    /// プレゼントボックスで渡されたものを受け取ったときに、ログを出す。
    /// 全部が含まれるわけではないです。
    /// </summary>
    /// <param name="rewardInfo">Reward info.</param>
    /// <param name="sourceType">Source type.</param>
    private void WriteLogReward(MasterGameReward rewardInfo, ActionLogType sourceType) {
      // One GUID is shared by every record written for this reward, so they can be grouped as a
      // single event.
      string eventId = GuidService.GetGUID();
      if (rewardInfo.MasterTicketGacha != null)
      rewardInfo.MasterTicketGacha.ForEach (s => {
       // Gacha tickets are logged by Id only, one record per ticket.
       WriteLog(eventId, sourceType, rewardInfo, RewardTypeEnum.GACHA_TICKET, s.Id);
      });
      rewardInfo.MonsterList.ForEach(s => {
        // Item records carry ToObjNum() of the entry and no UserInfo.
        WriteLog(eventId, sourceType, rewardInfo, RewardTypeEnum.MONSTER, s.ToObjNum());
      });
      rewardInfo.JewelList.ForEach(s => {
        WriteLog(eventId, sourceType, rewardInfo, RewardTypeEnum.JEWEL, s.ToObjNum());
      });
      rewardInfo.MaterialList.ForEach(s => {
        WriteLog(eventId, sourceType, rewardInfo, RewardTypeEnum.MATERIAL, s.ToObjNum());
      });
      rewardInfo.QuestTicketList.ForEach(s => {
        WriteLog(eventId, sourceType, rewardInfo, RewardTypeEnum.TICKET, s.ToObjNum());
      });
      // As for stamps, empty or "0" means no title, and no record is written.
      if (!string.IsNullOrEmpty(rewardInfo.ShougoId) && !"0".Equals(rewardInfo.ShougoId)) {
        WriteLog(eventId, sourceType, rewardInfo, RewardTypeEnum.SHOUGO, rewardInfo.ShougoId);
      }
      if (!string.IsNullOrEmpty(rewardInfo.StampId) && !"0".Equals(rewardInfo.StampId)) {
        WriteLog(eventId, sourceType, rewardInfo, RewardTypeEnum.STAMP, rewardInfo.StampId);
      }
      // Read after ReceiveReward's Update, so every currency record below carries post-reward
      // balances.
      UserInfo userInfo = userInfoCrud.FindOne ();
      if (rewardInfo.Diamond > 0) {
        // Each currency gets a record only when its amount is positive; these records are given
        // the UserInfo as well.
        WriteLog(eventId, sourceType, rewardInfo, RewardTypeEnum.DIAMOND, rewardInfo.Diamond, userInfo);
      }
      if (rewardInfo.Gold > 0) {
        WriteLog(eventId, sourceType, rewardInfo, RewardTypeEnum.GOLD, rewardInfo.Gold, userInfo);
      }
      if (rewardInfo.FriendPoint > 0) {
        WriteLog(eventId, sourceType, rewardInfo, RewardTypeEnum.FRIEND_POINT, rewardInfo.FriendPoint, userInfo);
      }
      if (rewardInfo.BattlePoint > 0) {
        WriteLog(eventId, sourceType, rewardInfo, RewardTypeEnum.BATTLE_POINT, rewardInfo.BattlePoint, userInfo);
      }
      if (rewardInfo.EvraRioPoint > 0) {
        WriteLog(eventId, sourceType, rewardInfo, RewardTypeEnum.WAI_WAI_POINT, rewardInfo.EvraRioPoint, userInfo);
      }
      if (rewardInfo.RareMedal > 0) {
        WriteLog(eventId, sourceType, rewardInfo, RewardTypeEnum.RARE_MEDAL, rewardInfo.RareMedal, userInfo);
      }
      if (rewardInfo.ArenaMedal > 0) {
        WriteLog(eventId, sourceType, rewardInfo, RewardTypeEnum.ARENA_MEDAL, rewardInfo.ArenaMedal, userInfo);
      }
      if (rewardInfo.ArenaBoostItem > 0) {
        WriteLog(eventId, sourceType, rewardInfo, RewardTypeEnum.ARENA_BOOST_ITEM, rewardInfo.ArenaBoostItem, userInfo);
      }
      if (rewardInfo.StaminaAdd > 0) {
        WriteLog(eventId, sourceType, rewardInfo, RewardTypeEnum.STAMINA, rewardInfo.StaminaAdd, userInfo);
      }
      if (rewardInfo.HeroesChallengeMedal > 0) {
        WriteLog(eventId, sourceType, rewardInfo, RewardTypeEnum.HEROES_CHALLENGE_MEDAL, rewardInfo.HeroesChallengeMedal, userInfo);
      }
      if (rewardInfo.HeroesChallengeResetMedicine > 0) {
        WriteLog(eventId, sourceType, rewardInfo, RewardTypeEnum.HEROES_CHALLENGE_RESET_MEDICINE, rewardInfo.HeroesChallengeResetMedicine, userInfo);
      }
    }

    /// <summary>
    /// Writes one action record tied to the reward's Id and Title. data is the Id, count object or
    /// amount chosen by the caller, and it is stored under presentType.
    /// </summary>
    private void WriteLog(string eventId, ActionLogType sourceType, MasterGameReward rewardInfo, RewardTypeEnum presentType, object data, UserInfo userInfo = null) {
      GameRewardAction action = new GameRewardAction(eventId, sourceType, rewardInfo.Id, rewardInfo.Title);
      action.SetParameter(presentType, data);
      ActionWriter vw = ActionWriter.InitWithAction (action);
      // Item records pass no UserInfo, so only currency records get user state attached.
      if (null != userInfo) {
        vw.SetUserInfo(userInfo);
      }
      vw.Write ();
    }

  /// <summary>
  /// モンスターの受け取り処理
  /// </summary>
  /// <param name="lstMonsterReward">List monster reward.</param>
  public virtual BusinessResult ReceiveMonster(List<Reward> lstMonsterReward, bool isCheckFull = false)
  {
    // An empty list returns SUCCESS without calling the save step.
    if( lstMonsterReward.Count == 0 )
    {
      return new BusinessResult(){result = BusinessResult.SUCCESS};
    }
    
    // ユーザーモンスターをいれる
    List<UserMonster> userMonsterRes = new List<UserMonster>();

    // Entries that are not monsters, or whose master monster is not found, are skipped without
    // error, so they never cause a FAIL.
    foreach( Reward reward in lstMonsterReward )
    {
      // モンスター系以外は処理しない
      if(reward.RewardType != RewardTypeEnum.MONSTER)
      {
        continue;
      }
      
      // マスターデータを取得する
      MasterMonster masterMonster = monsterCrud.FindById( reward.MonsterId );
      if( masterMonster == null )
      {
        continue;
      }
      
      // Num copies are made. For example, Num 3 gives three separate UserMonsters, and Num 0 or
      // below gives none.
      for( int i=0; i<reward.Num; i++ )
      {
        // ユーザーモンスターを作成する
        UserMonster userMonster = MonsterService.CreateNewUserMonster( masterMonster );
        // A negative OverLimit is raised to 0 before the cast, so it is stored as 0 and cannot
        // wrap to a large ushort.
        userMonster.OverLimitLevel = (ushort)Math.Max(0, reward.OverLimit);
        
        // 配列にいれとく
        userMonsterRes.Add( userMonster );
      }
      
    }
    
    // ユーザーモンスターの新規作成処理を行う。
    return MonsterService.SaveNewUserMonsterFromList( userMonsterRes, isCheckFull, false );
  }
  
  /// <summary>
  /// 珠の受け取り処理
  /// </summary>
  /// <param name="lstJewelReward">List jewel reward.</param>
  public virtual BusinessResult ReceiveJewel(Dictionary<string, int> lstJewelReward, bool isCheckFull = false)
  {
    // As with monsters, an empty dictionary returns SUCCESS without calling the save step.
    if( lstJewelReward.Count == 0 )
    {
      return new BusinessResult(){result = BusinessResult.SUCCESS};
    }
    
    //ユーザージュエルをいれる
    List<UserSkillJewel> userJewelRes = new List<UserSkillJewel>();

    foreach( var jewel in lstJewelReward ){
      // The master jewel is looked up once per copy. An unknown Id adds nothing and does not fail,
      // and a count of 0 or below adds nothing.
      for ( int i = 0; i < jewel.Value; i++)
      {
        // マスター側から珠取得
        MasterSkillJewel masterMonster = jewelCrud.FindById( jewel.Key );
        if( masterMonster != null )
        {
          // 珠を作成
          UserSkillJewel userMonster = UserSkillJewelService.CreateNewUserSkillJewel( masterMonster );
          
          // 配列にいれとく
          userJewelRes.Add( userMonster );
        }
      }
    }
    // 新規作成処理
    return UserSkillJewelService.SaveNewUserSkillJewelFromList( userJewelRes, isCheckFull );
  }
  
  /// <summary>
  /// 素材の受け取り処理
  /// </summary>
  public virtual BusinessResult ReceiveMaterial(Dictionary<string, int> lstMaterial)
  {
    // With an empty dictionary no insert runs, and this fresh result is returned as SUCCESS.
    BusinessResult businessResult = new BusinessResult ();

    MaterialService materialService = SF.Get<MaterialService> ();
    foreach (var material in lstMaterial) {
      // Each material Id is inserted with its count. The first FAIL returns, and materials
      // inserted before it stay.
      businessResult = materialService.InsertMaterial (material.Key, material.Value);
      
      if (businessResult.result == BusinessResult.FAIL) {
        return businessResult;
      }
    }

    // On success, the result from the last insert is returned with its result set to SUCCESS.
    businessResult.result = BusinessResult.SUCCESS;

    return businessResult;
  }
  
  /// <summary>
  /// チケットの受け取り処理
  /// </summary>
  public virtual BusinessResult ReceiveTicket(Dictionary<string, int> lstTicket)
  {
    // Same pattern as ReceiveMaterial: an empty dictionary gives SUCCESS, and the first failing
    // insert returns while earlier tickets stay.
    BusinessResult businessResult = new BusinessResult ();

    TicketService ticketService = SF.Get<TicketService> ();
    foreach (var ticket in lstTicket) {
      businessResult = ticketService.InsertTicket (ticket.Key, ticket.Value);

      if (businessResult.result == BusinessResult.FAIL) {
        return businessResult;
      }
    }

    businessResult.result = BusinessResult.SUCCESS;

    return businessResult;
  }
  
  /// <summary>
  /// スタンプの受け取り処理
  /// </summary>
  public virtual BusinessResult ReceiveStamp(string stampId)
  {
    BusinessResult businessResult = new BusinessResult ();

    // スタンプをユーザーに付与
    StampService stampService = SF.Get<StampService>();
    // One stamp per call; the true flag is passed as-is to InsertStamp.
    businessResult = stampService.InsertStamp(stampId, true);
    
    if (businessResult.result == BusinessResult.FAIL) {
      return businessResult;
    }

    businessResult.result = BusinessResult.SUCCESS;
    
    return businessResult;
  }

  /// <summary>
  /// ミッション報酬にダイヤモンドを含む場合、trueを返す
  /// </summary>
  public bool isHaveDiamond(UserMission userMission)
  {
    // The mission's RewardId must resolve to a reward, since the result is dereferenced without a
    // null check. This uses FindById, while ReceiveReward uses FindByIdFromDB.
    MasterGameReward reward = crud.FindById(userMission.MasterMission.RewardId);
    if( reward.Diamond > 0) return true;
    return false;
  }

  /// <summary>
  /// ミッション報酬にゴールドを含む場合、trueを返す
  /// </summary>
  public bool isHaveGold(UserMission userMission)
  {
    // Same lookup as isHaveDiamond, testing Gold instead.
    MasterGameReward reward = crud.FindById(userMission.MasterMission.RewardId);
    if( reward.Gold > 0) return true;
    return false;
  }

  /// <summary>
  /// 天井ガチャチケットの受け取り処理
  /// </summary>
  public virtual BusinessResult ReceiveGachaTicket(string gachaTicketId)
  {
    BusinessResult businessResult = new BusinessResult ();
    // Starts as FAIL, so a missing ticket, a ticket without MasterGacha, or an unsuccessful gacha
    // all return FAIL with no playGachaResult.
    businessResult.result = BusinessResult.FAIL;

    MasterTicketGacha masterTicketGacha = CRUDFactory.GetCRUDByModel<MasterTicketGacha>().FindById(gachaTicketId);
    if (masterTicketGacha != null && masterTicketGacha.MasterGacha != null) {
      GachaService gachaService = SF.Get<GachaService>();
      // Plays the ticket's gacha at the batch quantity of its master gacha; the remaining
      // arguments are fixed for ticket use.
      GachaService.PlayGachaResult playGachaResult = gachaService.PlayGacha(
        masterTicketGacha.GachaId, masterTicketGacha.MasterGacha.BatchQuantity,
        false, string.Empty, string.Empty, true, false, null);

      if (playGachaResult.result == BusinessResult.SUCCESS) {
        businessResult.result = BusinessResult.SUCCESS;
        // The gacha outcome is attached here so callers of ReceiveReward can reach it through the
        // returned result.
        businessResult.playGachaResult = playGachaResult;
      }
    }

    return businessResult;
  }

  /// <summary>
  /// ヒーロー挑戦クリアティア報酬、ranking処分、修行場処分に関して、
  /// 天井ガチャチケットをプレゼントボックスに送る。
  /// </summary>
  /// <returns>The gacha ticket by send gift.</returns>
  /// <param name="masterTicketGacha">Master ticket gacha.</param>
  /// <param name="rewardInfo">Reward info.</param>
  public virtual BusinessResult ReceiveGachaTicketBySendGift(MasterTicketGacha masterTicketGacha, MasterGameReward rewardInfo) {
    // Returns FAIL only for a null ticket. Otherwise the gift is sent, and SUCCESS is returned
    // without checking what SendGift did.
    BusinessResult businessResult = new BusinessResult ();
    businessResult.result = BusinessResult.FAIL;

    if (masterTicketGacha != null) {
      UserGift userGift = new UserGift ();
      // The gift is marked as an admin-sent gacha ticket, so it is claimed later from the gift box
      // rather than played now.
      userGift.SourceType = SourceTypeEnum.ADMIN_SEND_GIFT;
      userGift.PresentType = RewardTypeEnum.GACHA_TICKET;
      userGift.GachaTicketId = masterTicketGacha.Id;
      userGift.TraceInfo = new Dictionary<string, object> ();
      // The reward's Id, Title and Description go into TraceInfo so the gift can be traced back to
      // this reward.
      userGift.TraceInfo.Add("gamereward_id", rewardInfo.Id);
      userGift.TraceInfo.Add("gamereward_title", rewardInfo.Title);
      userGift.TraceInfo.Add("gamereward_description", rewardInfo.Description);

      GiftboxService giftboxService = SF.Get<GiftboxService> ();
      giftboxService.SendGift (userGift);

      businessResult.result = BusinessResult.SUCCESS;
    }

    return businessResult;
  }

  /// <summary>
  /// ヒーロー挑戦クリアティア報酬、ranking処分、修行場処分に関して、
  /// モンスター切符をプレゼントボックスに送る。
  /// </summary>
  /// <returns>The select ticket.</returns>
  /// <param name="masterSelectTicket">Master select ticket.</param>
  /// <param name="rewardInfo">Reward info.</param>
  public virtual BusinessResult ReceiveSelectTicket(MasterSelectTicket masterSelectTicket, MasterGameReward rewardInfo) {
    // Same flow as ReceiveGachaTicketBySendGift, but the gift is a monster select ticket
    // identified by SelectTicketId.
    BusinessResult businessResult = new BusinessResult ();
    businessResult.result = BusinessResult.FAIL;

    if (masterSelectTicket != null) {
      UserGift userGift = new UserGift ();
      userGift.SourceType = SourceTypeEnum.ADMIN_SEND_GIFT;
      userGift.PresentType = RewardTypeEnum.MONSTER_TICKET;
      userGift.SelectTicketId = masterSelectTicket.Id;
      userGift.TraceInfo = new Dictionary<string, object> ();
      userGift.TraceInfo.Add("gamereward_id", rewardInfo.Id);
      userGift.TraceInfo.Add("gamereward_title", rewardInfo.Title);
      userGift.TraceInfo.Add("gamereward_description", rewardInfo.Description);

      GiftboxService giftboxService = SF.Get<GiftboxService> ();
      // SUCCESS follows once SendGift returns; its outcome is not inspected.
      giftboxService.SendGift (userGift);

      businessResult.result = BusinessResult.SUCCESS;
    }

    return businessResult;
  }
}
