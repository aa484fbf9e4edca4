/*
 * Holds one area's master record, filled from a JSON object by ParseObject, whose snake_case keys
 * map one to one onto the get-only properties; both Deserialize overloads lead there. Derived
 * values such as the resolved stages, difficulty, badge and the linked monster, ticket and skill
 * records are fetched through CRUDFactory lookups on first access and kept in private fields.
 * ResetRef clears most of those caches, so the next access looks the records up again. The nested
 * Scene type carries the link read from scene_link_obj and can be turned back into dictionaries
 * with the same keys.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using static CommonObj;

namespace AppData
{
    using Item = CommonObj.Item;
  //エリアのマスター///
  public class MasterArea : JsonSerializer
  {
    //キーとなるプロパティー 

    public string Id { get; private set; }

    public string Title { get; private set; }

    public string Description { get; private set; }

    public AttributeTypeEnum AttributeType { get; private set; }

    public AreaTypeEnum AreaType { get; private set; }

    public string Hint { get; private set; }

    public List<ItemHintMonster> MonsterList { get; private set; }

    public bool IsSingle { get; private set; }

    /// <summary>
    /// ParseObject passes 3 as the fallback for limit_guest, unlike the other numeric fields, which
    /// fall back to 0.
    /// </summary>
    public byte LimitGuest { get; private set; }

    public string TicketId { get; private set; }

    public bool IsTicketOnly { get; private set; }

    public int Duration { get; private set; }

    public long StartDate { get; private set; }

    public long EndDate { get; private set; }

    public List<ItemDateTime> DateList { get; private set; }

    public List<DayOfWeekTypeEnum> DayOfWeekTypeList { get; private set; }

    public bool IsDaily { get; private set; }

    /// <summary>専用デイリー背景</summary>
    public string ImageId { get; private set; }

    public List<Item> AreaConditionList { get; private set; }

    public bool IsMulti { get; private set; }

    /// <summary>
    /// ステージ紐付けタイプ 
    /// ID_ASC：ID順
    /// RANDOM：ランダム
    /// SPECIFIED：指定
    /// </summary>
    public StageTypeEnum StageType { get; private set; }

    public List<Item> StageList { get; private set; }

    /// <summary>
    /// Read from the first_clear_reward key, while FirstClearRewadObj below is built from the
    /// separate first_clear_reward_obj key.
    /// </summary>
    public byte FirstClearRewad { get; private set; }
    public Reward FirstClearRewadObj { get; private set; }

    public string DropMonsterId { get; private set; }

    public int Priority { get; private set; }

    public string ActiveSkillId { get; private set; }

    public string PassiveSkillId { get; private set; }

    public List<ItemPriority> MonsterRecommendList { get; private set; }


    /// 現在挑戦中エリア画像
    public string ImageCurrentAreaMypageId { get; private set; }

    /// チャレンジ目標集計の表示エリア設定フラグ
    public bool IsSettingIntroduceClear { get; private set; }

    /// 達成報酬集計バナー画像
    public string ImageClearRewardBannerId { get; private set; }

    /// チャレンジ目標集計のバナー画像
    public string ImageClearRewardAreaListId { get; private set; }

    /// 達成報酬集計エリアが初回表示時するポップアップに表示するメッセージ
    public string MessageIntroduceClearReward { get; private set; }

    /// 達成報酬集計エリア初回表示ポップアップ画像
    public string ImagePopupIntroduceClearReward { get; private set; }

    /// マイページにポップアップ画像を表示するか
    public bool IsShowPopupIntroduce { get; private set; }

    /// 告知ポップアップ画像
    public string ImagePopupIntroduceId { get; private set; }

    /// 入退室ボタン文言
    public string TextButtonIntroduce { get; private set; }

    /// <summary>
    /// Link target for the entry/exit button: a scene type plus a free-form ExtraParam string.
    /// </summary>
    public class Scene
    {
      /// <summary>
      /// A null dictionary leaves SceneType at its enum default and ExtraParam null, so a Scene
      /// built from a missing scene_link_obj still exists but is empty.
      /// </summary>
      public Scene(Dictionary<string, object> data)
      {
        if(data != null)
        {
          SceneType = JsonParser.ParseEnumDefault<SceneLinkType>(JsonParser.GetString(data, "app_type", string.Empty));
          ExtraParam = JsonParser.GetString(data, "extra_param", string.Empty);
        }
      }
      public SceneLinkType SceneType { get; private set; }

      public string ExtraParam { get; private set; }

      /// <summary>
      /// Casts every element to a dictionary, so a non-dictionary element throws
      /// InvalidCastException and a null list throws NullReferenceException. The output keeps the
      /// input order.
      /// </summary>
      public static List<Scene> ParseList(List<object> list)
      {
        var newlist = new List<Scene>();

        foreach(var obj in list)
        {
          var d = (Dictionary<string, object>)obj;
          var newmodel = new Scene(d);
          newlist.Add(newmodel);
        }
        return newlist;
      }

      /// <summary>
      /// Writes the same two keys the constructor reads, with the enum stored by its name.
      /// </summary>
      public Dictionary<string, object> ToDict()
      {
         return new Dictionary<string, object>() 
         { 
            { "app_type", SceneType.ToString() },  
            { "extra_param", ExtraParam }
         };
      }

      /// <summary>
      /// Produces one dictionary per Scene, in list order.
      /// </summary>
      public static List<object> ToList(List<Scene> list)
      {
         var newlist = new List<object>();
         foreach(var scene in list)
            newlist.Add(scene.ToDict());
         return newlist;
      }
    }

    /// マイページ・オプションリストなどの外部シーンへの入退室ボタンの設定
    public Scene SceneLinkObj { get; private set; }

    /// エリア挑戦回数自動リセットのリセットタイプ
    public LimitBuyTypeEnum ResetType { get; private set; }

    /// エリア挑戦上限回数
    public int LimitPlayTimes { get; private set; }

    /// パスユーザー限定エリア用
    public bool IsForMonpassUser { get; private set; }

    /// <summary>
    /// Id is already a string, so this returns it unchanged; an Id that was never parsed is null
    /// and would throw here.
    /// </summary>
    public string GetId()
    {
      return this.Id.ToString();
    }

    /// <summary>
    /// Does not build JSON from the current properties. It asks the MasterArea CRUD for the stored
    /// serialization under Id, so in-memory values are not reflected.
    /// </summary>
    public string Serialize()
    {
      return CRUDFactory.GetCRUDByModel<MasterArea>().GetSerializeFromDB(Id);
    }

    public void Deserialize(Dictionary<string, object> dict)
    {
      this.ParseObject(dict);
    }

    /// <summary>
    /// When the text does not parse to a JSON object, the as cast yields null and the method
    /// returns without touching any property.
    /// </summary>
    public void Deserialize(string json)
    {
      Dictionary<string, object> jsonObj = Json.Deserialize(json) as Dictionary<string, object>;
      if (jsonObj == null)
      {
        return;
      }

      this.ParseObject(jsonObj);
    }

    /// <summary>
    /// A null dictionary is ignored and leaves every property as it was. Otherwise every property
    /// is overwritten, each with the third argument as its fallback, and lists and enums go through
    /// their own ParseList, GetListEnum and ParseEnumDefault helpers. Cached lookups are not
    /// cleared here, so call ResetRef after parsing again.
    /// </summary>
    private void ParseObject(Dictionary<string, object> data)
    {
      if (data == null)
      {
        return;
      }

      this.Id = JsonParser.GetString(data, "id", string.Empty);
      this.Title = JsonParser.GetString(data, "title", string.Empty);
      this.Description = JsonParser.GetString(data, "description", string.Empty);
      this.AttributeType = JsonParser.ParseEnumDefault<AttributeTypeEnum>(JsonParser.GetString(data, "attribute_type", string.Empty));
      this.AreaType = JsonParser.ParseEnumDefault<AreaTypeEnum>(JsonParser.GetString(data, "area_type", string.Empty));
      this.Hint = JsonParser.GetString(data, "hint", string.Empty);
      this.MonsterList = ItemHintMonster.ParseList(JsonParser.GetListDict(data, "monster_list", null));
      this.LimitGuest = JsonParser.GetByte(data, "limit_guest", (byte)3);
      this.TicketId = JsonParser.GetString(data, "ticket_id", string.Empty);
      this.IsTicketOnly = JsonParser.GetBool(data, "is_ticket_only", false);
      this.Duration = JsonParser.GetInt(data, "duration", 0);
      this.StartDate = JsonParser.GetLong(data, "start_date", 0L);
      this.EndDate = JsonParser.GetLong(data, "end_date", 0L);
      this.DateList = ItemDateTime.ParseList(JsonParser.GetListDict(data, "date_list", null));
      this.DayOfWeekTypeList = JsonParser.GetListEnum<DayOfWeekTypeEnum>(data, "day_of_week_type_list", null);
      this.IsDaily = JsonParser.GetBool(data, "is_daily", false);
      this.ImageId = JsonParser.GetString(data, "image_id", string.Empty);
      this.AreaConditionList = Item.ParseList(JsonParser.GetListDict(data, "area_condition_list", null));
      this.IsMulti = JsonParser.GetBool(data, "is_multi", false);
      this.IsSingle = JsonParser.GetBool(data, "is_single", false);
      this.StageType = JsonParser.ParseEnumDefault<StageTypeEnum>(JsonParser.GetString(data, "stage_type", string.Empty));
      this.StageList = Item.ParseList(JsonParser.GetListDict(data, "stage_list", null));
      this.FirstClearRewad = JsonParser.GetByte(data, "first_clear_reward", (byte)0);
      // A Reward is constructed even when first_clear_reward_obj is absent, so FirstClearRewadObj
      // is never null after parsing.
      this.FirstClearRewadObj = new Reward(JsonParser.GetDict(data, "first_clear_reward_obj", null));
      this.DropMonsterId = JsonParser.GetString(data, "drop_monster_id", string.Empty);
      this.Priority = JsonParser.GetInt(data, "priority", 0);
      this.ActiveSkillId = JsonParser.GetString(data, "active_skill_id", string.Empty);
      this.PassiveSkillId = JsonParser.GetString(data, "passive_skill_id", string.Empty);
      this.MonsterRecommendList = ItemPriority.ParseList(JsonParser.GetListDict(data, "monster_recommend_list", null));
      this.ImageCurrentAreaMypageId = JsonParser.GetString(data, "image_current_area_mypage_id", string.Empty);
      this.IsSettingIntroduceClear = JsonParser.GetBool(data, "is_setting_introduce_clear_reward", false);
      this.ImageClearRewardBannerId = JsonParser.GetString(data, "image_clear_reward_banner_id", string.Empty);
      this.ImageClearRewardAreaListId = JsonParser.GetString(data, "image_clear_reward_area_list_id", string.Empty);
      this.MessageIntroduceClearReward = JsonParser.GetString(data, "message_introduce_clear_reward", string.Empty);
      this.ImagePopupIntroduceClearReward = JsonParser.GetString(data, "image_popup_introduce_clear_reward_id", string.Empty);
      this.IsShowPopupIntroduce = JsonParser.GetBool(data, "is_show_popup_introduce", false);
      this.ImagePopupIntroduceId = JsonParser.GetString(data, "image_popup_introduce_id", string.Empty);
      this.TextButtonIntroduce = JsonParser.GetString(data, "text_button_introduce", string.Empty);
      // As with the reward, a Scene is always constructed, so SceneLinkObj is non-null after
      // parsing even without scene_link_obj.
      this.SceneLinkObj = new Scene(JsonParser.GetDict(data, "scene_link_obj", null));
      this.ResetType = JsonParser.ParseEnumDefault<LimitBuyTypeEnum>(JsonParser.GetString(data, "reset_type", string.Empty));
      this.LimitPlayTimes = JsonParser.GetInt(data, "limit_play_times", 0);
      this.IsForMonpassUser = JsonParser.GetBool(data, "is_for_monpass_user", false);
    }

    //External link properties 

    public UserArea UserArea {
      // Not cached: each access runs a fresh FindById on the UserArea CRUD with this area's Id.
      get {
        return CRUDFactory.GetCRUDByModel<UserArea>().FindById(Id);
      }
    }

    private MasterMonster _masterMonster;
    public MasterMonster MasterMonster {
      get {
        // Only a non-null result is cached, so an id with no matching record is looked up again on
        // every access. The ticket and skill properties below follow the same pattern.
        if (this._masterMonster == null) {
          this._masterMonster = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(DropMonsterId);
        }
        return this._masterMonster;
      }
    }

    private MasterQuestTicket _masterQuestTicket;
    public MasterQuestTicket MasterQuestTicket {
      get {
        if (this._masterQuestTicket == null) {
          this._masterQuestTicket = CRUDFactory.GetCRUDByModel<MasterQuestTicket>().FindById(TicketId);
        }
        return this._masterQuestTicket;
      }
    }

    private MasterSkill _masterActiveSkill;
    public MasterSkill MasterActiveSkill {
      get {
        if (this._masterActiveSkill == null) {
          this._masterActiveSkill = CRUDFactory.GetCRUDByModel<MasterSkill>().FindById(ActiveSkillId);
        }
        return this._masterActiveSkill;
      }
    }

    private MasterPassiveSkill _masterPassiveSkill;
    public MasterPassiveSkill MasterPassiveSkill {
      get {
        if (this._masterPassiveSkill == null) {
          this._masterPassiveSkill = CRUDFactory.GetCRUDByModel<MasterPassiveSkill>().FindById(PassiveSkillId);
        }
        return this._masterPassiveSkill;
      }
    }

    /* ///マスターデータリフレクション系///*/

    private DifficultTypeEnum _difficultType;
    /// <summary>
    /// Walks MasterStages and keeps the stage difficulty with the largest int value. An ULTIMATE
    /// stage with a KINGBOSS badge is promoted to KINGBOSS before the comparison, so an area whose
    /// stages are NORMAL and ULTIMATE plus KINGBOSS compares NORMAL against KINGBOSS. The result is
    /// cached only when it differs from the enum default, so an area with no stages, or with only
    /// default-difficulty stages, rescans on every access.
    /// </summary>
    public DifficultTypeEnum DifficultType 
    {
      get {
        if (this._difficultType == default(DifficultTypeEnum)) 
        {
          foreach(var masterStage in this.MasterStages)
          {
            DifficultTypeEnum stageDifficultType = masterStage.DifficultType;
            if(stageDifficultType == DifficultTypeEnum.ULTIMATE && masterStage.BadgeType == BadgeTypeEnum.KINGBOSS)
              stageDifficultType = DifficultTypeEnum.KINGBOSS;

            if((int) stageDifficultType > (int) this._difficultType)
              this._difficultType = stageDifficultType;
          }
        }

        return this._difficultType;
      }
    }

    /// <summary>
    /// Nullable so that a NONE result is cached as well; ResetRef sets it back to null.
    /// </summary>
    private BadgeTypeEnum? _badgeType;
    public BadgeTypeEnum BadgeType {
      get {
        if(!this._badgeType.HasValue)
        {
          // Takes the first stage, in MasterStages order, that is ULTIMATE and carries any badge
          // other than NONE. If no stage matches, the result is NONE.
          MasterStage masterStage = this.MasterStages.FirstOrDefault(s => s.DifficultType == DifficultTypeEnum.ULTIMATE && s.BadgeType != BadgeTypeEnum.NONE);
          if(masterStage != null)
            this._badgeType = masterStage.BadgeType;
          else
            this._badgeType = BadgeTypeEnum.NONE;
        }

        return this._badgeType.Value;
      }
    }

    //残り期間（分）
    public int RemainMinutes {
      get {
        // Only EVENT and MATERIAL areas report the time left until EndDate. Every other area type
        // returns 0, and RemainHours and RemainDays follow the same rule.
        if (this.AreaType.Equals(AreaTypeEnum.EVENT)  || this.AreaType.Equals(AreaTypeEnum.MATERIAL))
          return TimeHelper.RemainMinutes(this.EndDate);
        return 0;
      }
    }

    //残り期間（時間）
    public int RemainHours {
      get {
        if (this.AreaType.Equals(AreaTypeEnum.EVENT) || this.AreaType.Equals(AreaTypeEnum.MATERIAL))
          return TimeHelper.RemainHours(this.EndDate);
        return 0;
      }
    }

    //残り期間（日Max）
    public int RemainDays {
      get {
        if (this.AreaType.Equals(AreaTypeEnum.EVENT)  || this.AreaType.Equals(AreaTypeEnum.MATERIAL))
          return TimeHelper.RemainDays(this.EndDate);
        return 0;
      }
    }

    public bool IsLockMonpass
    {
      get {
        // Only areas flagged IsForMonpassUser can be locked. They are locked whenever
        // PassBonusService reports that stamina is not available.
        if(this.IsForMonpassUser)
          return !SF.Get<PassBonusService>().IsAvailableStamina();

        return false;
      }
    }

    public bool IsMaterialOrGuerrilaArea
    {
      get {
        return this.AreaType.Equals(AreaTypeEnum.MATERIAL) || this.AreaType.Equals(AreaTypeEnum.GUERRILLA);
      }
    }

    private List<string> _stageIds;
    public List<string> StageIds
    {
      get {
        // Caches the ids in StageList order, duplicates included, until ResetRef.
        return this._stageIds ?? (this._stageIds = this.StageList.Select(s => s.Id).ToList());
      }
    }

    private List<MasterStage> _masterStages;
    public List<MasterStage> MasterStages
    {
      get {
        // Built once in StageList order. Ids whose FindById returns null are skipped, so this list
        // can be shorter than StageList and its indexes need not line up with it.
        if(this._masterStages == null)
        {
          this._masterStages = new List<MasterStage>();
          foreach(var stage in this.StageList)
          {
            MasterStage masterStage = CRUDFactory.GetCRUDByModel<MasterStage>().FindById(stage.Id);
            if(masterStage != null)
              this._masterStages.Add(masterStage);
          }
        }

        return this._masterStages;
      }
    }

    public LimitType LimitType
    {
      get {
        // && binds tighter than ||, so this reads as (multi and single) or (neither). Both flags
        // or no flag give NONE, only IsMulti gives MULTI, and only IsSingle gives SINGLE.
        if(this.IsMulti && this.IsSingle || !this.IsMulti && !this.IsSingle)
          return LimitType.NONE;
        else if(this.IsMulti)
          return LimitType.MULTI;
        else 
          return LimitType.SINGLE;
      }
    }

    /// <summary>
    /// Clears the lazily filled lookups and the badge cache so the next access fetches them again.
    /// Call it after the master data behind this area changes.
    /// </summary>
    public void ResetRef()
    {
      this._masterQuestTicket = null;
      this._masterMonster = null;
      this._masterActiveSkill = null;
      this._masterPassiveSkill = null;
      this._stageIds = null;
      this._masterStages = null;
      this._badgeType = null;
    }

  }

}
