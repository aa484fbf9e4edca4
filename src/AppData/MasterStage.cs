/*
 * Holds one stage's master record, filled by ParseObject from either a JSON text or an already
 * parsed dictionary, with each snake_case key mapped to a property and a fixed default used when a
 * key is absent. Nested data becomes the Wave, RangeValue and MonsterValue types defined here,
 * plus shared reward and item types. Several getters resolve related records through CRUDFactory
 * lookups keyed by ids read during parsing, and keep the results in private fields. ResetRef
 * clears those fields so the next read recomputes them. Serialize ignores the in-memory properties
 * and fetches the stored serialized form by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AppData
{
    /// <summary>
    /// MasterStageモデル
    /// </summary>
	public class MasterStage : JsonSerializer
    {
		/// <summary>
		/// id
		/// </summary>
		public string Id { get; private set; }

		/// <summary>
		/// 数字付きの名前
		/// </summary>
		public string StageNo { get; private set; }

		/// <summary>
		/// タイトル
		/// </summary>
		public string Title { get; private set; }

		/// <summary>
		/// 説明
		/// </summary>
		public string Description { get; private set; }

		/// <summary>
		/// ステージ挑戦基準ランク
		/// </summary>
		public int LimitUserRank { get; private set; }

		/// <summary>
		/// ステージの難易度タイプ
		/// </summary>
		public DifficultTypeEnum DifficultType { get; private set; }

		/// <summary>
		/// ステージのバッジのタイプ
		/// </summary>
		public BadgeTypeEnum BadgeType { get; private set; }

		/// <summary>
		/// ステージの属性
		/// </summary>
		public AttributeTypeEnum AttributeStage { get; private set; }

		/// <summary>
		/// ステージが最後のボス（キングボス）かどうか
		/// </summary>
		public bool IsKingBoss { get; private set; }

		/// <summary>
		/// 初できの時の初期のフィーバー値
		/// </summary>
		public RangeValue FirstInitFeverObj { get; private set; }

		/// <summary>
		/// 二回目出来の時の初期のフィーバー値
		/// </summary>
		public RangeValue SecondInitFeverObj { get; private set; }

		/// <summary>
		/// プレイに必要なスタミナ
		/// </summary>
		public int StaminaCost { get; private set; }

		/// <summary>
		/// 各Waveモンスター
		/// </summary>
		public List<Wave> WaveList { get; private set; }

		/// <summary>
		/// ステージクリアで貰える経験
		/// </summary>
		public int UserExp { get; private set; }

		/// <summary>
		/// ステージクリアで貰えるゴールド
		/// </summary>
		public int Gold { get; private set; }

		/// <summary>
		/// 初回クリア報酬のタイプ
		/// </summary>
		public FirstClearRewardType FirstClearRewardType { get; private set; }

		/// <summary>
		/// 単独にもらえる報酬のオブジェクト
		/// </summary>
		public CommonObj.Reward SingleRewardObj { get; private set; }

		/// <summary>
		/// 初回クリア報酬のオブジェクト
		/// </summary>
		public CommonObj.Reward FirstClearRewardObj { get; private set; }

		/// <summary>
		/// 撤退をせずにクリアした時のクリア報酬のオブジェクト
		/// </summary>
		public CommonObj.Reward NoContinueRewardObj { get; private set; }

		/// <summary>
		/// ステージをクリアしたときのボーナス
		/// </summary>
		public List<CommonObj.Reward> BonusRewardList { get; private set; }

		/// <summary>
		/// マルチでのクリアボーナスを複数含めたリスト
		/// </summary>
		public List<CommonObj.Reward> MultiRewardList { get; private set; }

		/// <summary>
		/// パーフェクトでステージをクリアした時のボーナス
		/// </summary>
		public List<CommonObj.Reward> PerfectRewardList { get; private set; }

		/// <summary>
		/// レンタルを使用してステージをクリアした時のボーナス
		/// </summary>
		public List<CommonObj.Reward> RentalRewardList { get; private set; }

		/// <summary>
		/// ステージクリアで貰える特別報酬の確率
		/// </summary>
		public byte SpecialRewardRate { get; private set; }

		/// <summary>
		/// ステージで取得できる特別報酬の一覧
		/// </summary>
		public List<CommonObj.ItemRate> SpecialRewardList { get; private set; }

		/// <summary>
		/// ステージのモンスター報酬
		/// </summary>
		public List<CommonObj.Item> MonsterRewardList { get; private set; }

		/// <summary>
		/// Filled from the killer_reward_list key and parsed into rewards the same way as the
		/// bonus, multi, perfect and rental lists.
		/// </summary>
		public List<CommonObj.Reward> KillerRewardList { get; private set; }

		/// <summary>
		/// ステージ報酬の数
		/// </summary>
		public byte ItemNum { get; set; }

		/// <summary>
		/// ステージ報酬一覧
		/// </summary>
		public List<ItemTypeEnum> ItemTypeList { get; set; }

		/// <summary>
		/// ステージ報酬２の数
		/// </summary>
		public byte Item2Num { get; set; }

		/// <summary>
		/// ステージ報酬一覧２
		/// </summary>
		public List<CommonObj.ItemTypeNum> Item2TypeList { get; private set; }

		/// <summary>
		/// 一回のみ挑戦できるステージかどうか
		/// </summary>
		public bool IsOneTime { get; private set; }

		/// <summary>
		/// コンティニュー可能かどうか
		/// </summary>
		public bool IsContinue { get; private set; }

		/// <summary>
		/// このステージの推薦キャラかどうか
		/// </summary>
		public bool IsRecommend { get; private set; }

		/// <summary>
		/// ステージ推薦屬性
		/// </summary>
		public AttributeTypeEnum AttributeMonsterRecommend { get; private set; }

		/// <summary>
		/// ステージ推薦レア
		/// </summary>
		public RarityTypeEnum RarityType { get; private set; }

		/// <summary>
		/// ステージ推薦レベル(Text)
		/// </summary>
		public string RecommendLevelText { get; private set; }

		/// <summary>
		/// ボーナス値オブジェクト
		/// </summary>
		public MonsterValue EffortValueObj { get; private set; }

		/// <summary>
		/// ステージの背景要素のID
		/// </summary>
		public string BackgroundId { get; set; }

		/// <summary>
		/// ステージのBGMで使用するサウンドのID
		/// </summary>
		public string BackgroundSoundId { get; set; }

		/// <summary>
		/// マルチ用BGM
		/// </summary>
		public string MultiBackgroundSoundId { get; set; }

		/// <summary>
		/// ボスの前で流すBGMで使用するサウンドのID
		/// </summary>
		public string BossBgSoundId { get; private set; }

		/// <summary>
		/// ボスダウンしたかどうかを判定するHP%
		/// </summary>
		public int BossDownHpPercent { get; private set; }

		/// <summary>
		/// ボスダウンしたときのBGMで使用するサウンドのID
		/// </summary>
		public string BossDownBgSoundId { get; private set; }

		/// <summary>
		/// ホスト専用ボーナスがあるかどうか
		/// </summary>
		public bool IsHostBonus { get; private set; }

		/// <summary>
		/// ステージのクリア条件ID
		/// </summary>
		public string StageConditionId { get; private set; }

		/// <summary>
		/// ステージによるパッシブスキルID
		/// </summary>
		public string StagePassiveSkillId { get; private set; }

		/// <summary>
		/// クリア時にレアスキル入手が保障されているか
		/// </summary>
		public bool IsDropSkill { get; private set; }

		/// <summary>
		/// ボットの参加が可能か
		/// </summary>
		public bool IsAllowBot { get; private set; }

		/// <summary>
		/// キックが可能か
		/// </summary>
		public bool IsAllowKick { get; private set; }

		/// <summary>
		/// ヒーローチャレンジの最大スコア。
		/// </summary>
		public int HeroChallengeMaxScore { get; private set; }

		/// <summary>
		/// ヒーローチャレンジのスコア計算用除数。
		/// </summary>
		public int HeroChallengeFigureScore { get; private set; }

		/// <summary>
		/// 初回クリア報酬のダイヤ数
		/// </summary>
		public int FirstClearRewardTemp { get; private set; }

		/// <summary>
		/// IDを取得
		/// </summary>
		public string GetId()
		{
			return Id.ToString();
		}

		/// <summary>
		/// DBを参照して、Serializeした情報を生成
		/// </summary>
		public string Serialize()
		{
			// The string comes from the stored record with this Id, so values assigned to the
			// public setters after loading are not part of it.
			return CRUDFactory.GetCRUDByModel<MasterStage>().GetSerializeFromDB(Id);
		}

		/// <summary>
		/// Dictionaryを参照して、Deserializeする
		/// </summary>
		public void Deserialize(Dictionary<string, object> dict)
		{
			// Delegates directly to ParseObject, so a null dictionary leaves every property as it
			// was.
			ParseObject(dict);
		}

		/// <summary>
		/// JSONを参照して、Deserializeする
		/// </summary>
		public void Deserialize(string json)
		{
			// If the parsed result is not a dictionary, the as-cast yields null and the instance
			// keeps its previous values instead of being cleared.
			Dictionary<string, object> dict = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
			if (dict != null)
			{
				ParseObject(dict);
			}
		}

		/// <summary>
		/// データを解析する
		/// </summary>
		private void ParseObject(Dictionary<string, object> data)
		{
			if (data != null)
			{
				// Every scalar read supplies its own default, so a missing string key gives an
				// empty string and a missing number gives the stated default rather than failing.
				Id = JsonParser.GetString(data, "id", string.Empty);
				StageNo = JsonParser.GetString(data, "stage_no", string.Empty);
				Title = JsonParser.GetString(data, "title", string.Empty);
				Description = JsonParser.GetString(data, "description", string.Empty);
				LimitUserRank = JsonParser.GetInt(data, "limit_user_rank", 0);
				// Enum fields arrive as strings and are converted by ParseEnumDefault; how unknown
				// or empty text is mapped is left to that helper.
				DifficultType = JsonParser.ParseEnumDefault<DifficultTypeEnum>(JsonParser.GetString(data, "difficult_type", string.Empty));
				BadgeType = JsonParser.ParseEnumDefault<BadgeTypeEnum>(JsonParser.GetString(data, "badge_type", string.Empty));
				AttributeStage = JsonParser.ParseEnumDefault<AttributeTypeEnum>(JsonParser.GetString(data, "attribute_stage", string.Empty));
				IsKingBoss = JsonParser.GetBool(data, "is_king_boss", false);
				// Must run after DifficultType, BadgeType and IsKingBoss are all set. Example:
				// difficult_type ULTIMATE, badge_type NONE and is_king_boss true give BadgeType
				// KINGBOSS, while any badge other than NONE is kept as read.
				if (DifficultType == DifficultTypeEnum.ULTIMATE && BadgeType == BadgeTypeEnum.NONE && IsKingBoss)
				{
					BadgeType = BadgeTypeEnum.KINGBOSS;
				}
				// RangeValue's constructor accepts null and then leaves From and To at zero, so a
				// null lookup result still produces an object.
				FirstInitFeverObj = new RangeValue(JsonParser.GetDict(data, "first_init_fever_obj"));
				SecondInitFeverObj = new RangeValue(JsonParser.GetDict(data, "second_init_fever_obj"));
				StaminaCost = JsonParser.GetInt(data, "stamina_cost", 0);
				// Wave.ParseList casts every element to a dictionary, so each entry of wave_list
				// must be a JSON object.
				WaveList = MasterStage.Wave.ParseList(JsonParser.GetListDict(data, "wave_list"));
				UserExp = JsonParser.GetInt(data, "user_exp", 0);
				Gold = JsonParser.GetInt(data, "gold", 0);
				FirstClearRewardType = JsonParser.ParseEnumDefault<FirstClearRewardType>(JsonParser.GetString(data, "first_clear_reward_type", string.Empty));
				// All three candidate reward objects are parsed no matter what
				// FirstClearRewardType is; the FirstClearReward getter picks among them later.
				FirstClearRewardObj = new CommonObj.Reward(JsonParser.GetDict(data, "first_clear_reward_obj"));
				NoContinueRewardObj = new CommonObj.Reward(JsonParser.GetDict(data, "no_continue_reward_obj"));
				SingleRewardObj = new CommonObj.Reward(JsonParser.GetDict(data, "single_reward_obj"));
				// Read from the first_clear_reward key; this integer feeds the diamond fallback in
				// FirstClearReward.
				FirstClearRewardTemp = JsonParser.GetInt(data, "first_clear_reward", 0);
				BonusRewardList = CommonObj.Reward.ParseList(JsonParser.GetListDict(data, "bonus_reward_list"));
				MultiRewardList = CommonObj.Reward.ParseList(JsonParser.GetListDict(data, "multi_reward_list"));
				PerfectRewardList = CommonObj.Reward.ParseList(JsonParser.GetListDict(data, "perfect_reward_list"));
				RentalRewardList = CommonObj.Reward.ParseList(JsonParser.GetListDict(data, "rental_reward_list"));
				SpecialRewardRate = JsonParser.GetByte(data, "special_reward_rate", 0);
				SpecialRewardList = CommonObj.ItemRate.ParseList(JsonParser.GetListDict(data, "special_reward_list"));
				MonsterRewardList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "monster_reward_list"));
				KillerRewardList = CommonObj.Reward.ParseList(JsonParser.GetListDict(data, "killer_reward_list"));
				IsRecommend = JsonParser.GetBool(data, "is_recommend", false);
				// The recommended attribute comes from the attribute_type key, separate from the
				// attribute_stage key used for AttributeStage.
				AttributeMonsterRecommend = JsonParser.ParseEnumDefault<AttributeTypeEnum>(JsonParser.GetString(data, "attribute_type", string.Empty));
				RarityType = JsonParser.ParseEnumDefault<RarityTypeEnum>(JsonParser.GetString(data, "rarity_type", string.Empty));
				RecommendLevelText = JsonParser.GetString(data, "recommend_level_text", string.Empty);
				Item2Num = JsonParser.GetByte(data, "item_2_num", 0);
				Item2TypeList = CommonObj.ItemTypeNum.ParseList(JsonParser.GetListDict(data, "item_2_type_list"));
				// ItemNum and Item2Num are stored as read and are not checked against the lengths
				// of ItemTypeList and Item2TypeList.
				ItemNum = JsonParser.GetByte(data, "item_num", 0);
				ItemTypeList = JsonParser.GetListEnum<ItemTypeEnum>(data, "item_type_list");
				IsOneTime = JsonParser.GetBool(data, "is_one_time", false);
				IsContinue = JsonParser.GetBool(data, "is_continue", false);
				EffortValueObj = new MonsterValue(JsonParser.GetDict(data, "effort_value_obj"));
				BackgroundId = JsonParser.GetString(data, "background_id", string.Empty);
				BackgroundSoundId = JsonParser.GetString(data, "bg_sound_id", string.Empty);
				MultiBackgroundSoundId = JsonParser.GetString(data, "multi_bg_sound_id", string.Empty);
				BossBgSoundId = JsonParser.GetString(data, "boss_bg_sound_id", string.Empty);
				// Unlike most fields, several defaults here are non-zero. A missing
				// boss_down_hp_percent gives 25, is_host_bonus and is_allow_bot default to true,
				// and the two hero challenge values default to 1 and 100.
				BossDownHpPercent = JsonParser.GetInt(data, "boss_down_hp_percent", 25);
				BossDownBgSoundId = JsonParser.GetString(data, "boss_down_bg_sound_id", string.Empty);
				IsHostBonus = JsonParser.GetBool(data, "is_host_bonus", true);
				StageConditionId = JsonParser.GetString(data, "stage_condition_id", string.Empty);
				StagePassiveSkillId = JsonParser.GetString(data, "stage_passive_skill_id", string.Empty);
				IsDropSkill = JsonParser.GetBool(data, "is_drop_skill", false);
				IsAllowBot = JsonParser.GetBool(data, "is_allow_bot", true);
				IsAllowKick = JsonParser.GetBool(data, "is_allow_kick", false);
				HeroChallengeMaxScore = JsonParser.GetInt(data, "hero_challenge_max_score", 1);
				HeroChallengeFigureScore = JsonParser.GetInt(data, "hero_challenge_figure_score", 100);
			}
		}

        /// <summary>
        /// 初回クリア報酬の参照を取得
        /// </summary>
        private CommonObj.Reward _firstClearReward;
        /// <summary>
        /// The switch on FirstClearRewardType chooses which reward object applies. A reward only
        /// counts when it is non-null with Num above zero. The first non-null result is cached; if
        /// no branch assigns one, the getter returns null and repeats the switch on the next read.
        /// </summary>
        public CommonObj.Reward FirstClearReward
        {
            get
            {
                if (_firstClearReward == null)
                {
                    switch (FirstClearRewardType)
                    {
                        case FirstClearRewardType.FIRST_CLEAR:
                            if (FirstClearRewardObj != null && FirstClearRewardObj.Num > 0)
                            {
                                _firstClearReward = FirstClearRewardObj;
                            }
                            else if (FirstClearRewardTemp > 0)
                            {
                                _firstClearReward = new CommonObj.Reward()
                                {
                                    RewardType = RewardTypeEnum.DIAMOND,
                                    Num = FirstClearRewardTemp
                                };
                            }
                            break;
                        // NO_CONTINUE and SINGLE have no diamond fallback, so an empty or
                        // zero-count object leaves the result null.
                        case FirstClearRewardType.NO_CONTINUE:

                            if (NoContinueRewardObj != null && NoContinueRewardObj.Num > 0)
                            {
                                _firstClearReward = NoContinueRewardObj;
                            }
                            break;
                        case FirstClearRewardType.SINGLE:
                            if (SingleRewardObj != null && SingleRewardObj.Num > 0)
                            {
                                _firstClearReward = SingleRewardObj;
                            }
                            break;
                        default:
                            // Any type other than the three cases above depends only on
                            // FirstClearRewardTemp and ignores the reward objects.
                            if (FirstClearRewardTemp > 0)
                            {
                                _firstClearReward = new CommonObj.Reward()
                                {
                                    RewardType = RewardTypeEnum.DIAMOND,
                                    Num = FirstClearRewardTemp
                                };
                            }
                            break;
                    }
                }
                return _firstClearReward;
            }
        }

        /// <summary>
        /// WaveIDのMasterStageからMasterTeamEnemy配列を取得する
        /// </summary>
        private List<MasterTeamEnemy> _masterTeamEnemyList;
        /// <summary>
        /// Looks up one MasterTeamEnemy per wave by the wave's Id, in WaveList order. Waves with no
        /// matching record are skipped, so the list can be shorter than WaveList and positions need
        /// not line up. Example: three waves whose second Id has no record give a two-element list
        /// holding the first and third. The result is cached until ResetRef, even when empty.
        /// </summary>
        public List<MasterTeamEnemy> MasterTeamEnemyList
        {
            get
            {
                if (_masterTeamEnemyList == null)
                {
                    _masterTeamEnemyList = new List<MasterTeamEnemy>();
                    foreach (var wave in WaveList)
                    {
                        var masterTeamEnemy = CRUDFactory.GetCRUDByModel<MasterTeamEnemy>().FindById(wave.Id);
                        if (masterTeamEnemy != null)
                        {
                            _masterTeamEnemyList.Add(masterTeamEnemy);
                        }
                    }
                }
                return _masterTeamEnemyList;
            }
        }

        /// <summary>
        /// 出現するモンスター一覧のMasterStageConditionの参照を解決する
        /// </summary>
        private MasterStageCondition _masterStageCondition;
        /// <summary>
        /// The lookup uses StageConditionId. A null result is not cached, so every read repeats the
        /// lookup until a record is found.
        /// </summary>
        public MasterStageCondition MasterStageCondition
        {
            get
            {
                if (_masterStageCondition == null)
                {
                    _masterStageCondition = CRUDFactory.GetCRUDByModel<MasterStageCondition>().FindById(StageConditionId);
                }
                return _masterStageCondition;
            }
        }

        private List<string> _monsterRewardIds;
        public List<string> MonsterRewardIds
        {
            get
            {
                if (_monsterRewardIds == null)
                {
                    // Maps MonsterRewardList to the Id of each item, keeping order and duplicates.
                    // The list is computed once and kept until ResetRef.
                    _monsterRewardIds = MonsterRewardList.Select(s => s.Id).ToList();
                }
                return _monsterRewardIds;
            }
        }

        /// <summary>
        /// IDからパッシブスキルを取得する
        /// </summary>
        private MasterPassiveSkill _stagePassiveSkill;
        public MasterPassiveSkill StagePassiveSkill
        {
            get
            {
                if (_stagePassiveSkill == null)
                {
                    // As with MasterStageCondition, a null lookup result leaves the field null and
                    // the lookup runs again on the next read.
                    _stagePassiveSkill = CRUDFactory.GetCRUDByModel<MasterPassiveSkill>().FindById(StagePassiveSkillId);
                }
                return _stagePassiveSkill;
            }
        }

		/// <summary>
		/// MasterStageのキャッシュを削除する
		/// </summary>
        public void ResetRef()
        {
            // Clears every lazily resolved value so each getter recomputes from the current
            // fields. ParseObject does not clear these itself, so call this after deserializing
            // into an existing instance.
            _masterStageCondition = null;
            _masterTeamEnemyList = null;
            _firstClearReward = null;
            _monsterRewardIds = null;
            _stagePassiveSkill = null;
        }
		/// <summary>
		/// モンスターの各Wave
		/// </summary>
		public class Wave 
		{
			/// <summary>
			/// ID
			/// </summary>
			public string Id { get; set; }
			/// <summary>
			/// アニメーションID
			/// </summary>
			public string AnimationId { get; set; }
			/// <summary>
			/// ランダム値
			/// </summary>
			public int Rate { get; set; }
			/// <summary>
			/// 経験値
			/// </summary>
			public int ReceiveExp { get; set; }
			/// <summary>
			/// インデックス
			/// </summary>
			public int Index { get; set; }
			/// <summary>
			/// ランダム値
			/// </summary>
			public int Rate2 { get; set; }

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name='data'>
			/// JSONパースして生成したデータ(Dictionary)
			/// </param>
			public Wave(Dictionary<string, object> data)
			{
				// Null data leaves Id and AnimationId null and every number at zero, including
				// Rate2. With a dictionary, a missing rate2 gives 100 while the other numbers give
				// 0.
				if (data != null)
				{
					Id = JsonParser.GetString(data, "id", string.Empty);
					AnimationId = JsonParser.GetString(data, "animation_id", string.Empty);
					ReceiveExp = JsonParser.GetInt(data, "receive_exp", 0);
					Rate = JsonParser.GetInt(data, "rate", 0);
					Rate2 = JsonParser.GetInt(data, "rate2", 100);
					Index = JsonParser.GetInt(data, "index", 0);
				}
			}

			/// <summary>
			/// 引数なしのコンストラクタ
			/// </summary>
			public Wave()
			{
			}

			/// <summary>
			/// JSONデータを解析して、リストを取得する
			/// </summary>
			/// <returns>
			/// モンスターの各Waveのリスト
			/// </returns>
			/// <param name='list'>
			/// リストのデータ(List)
			/// </param>
			public static List<Wave> ParseList(List<object> list)
			{
				List<Wave> l = new List<Wave>();
				foreach (object item in list)
				{
					// Each element is cast directly, so a non-dictionary element throws
					// InvalidCastException and no list is returned.
					Dictionary<string, object> data = (Dictionary<string, object>)item;
					Wave wave = new Wave(data);
					l.Add(wave);
				}
				return l;
			}

			/// <summary>
			/// Dictionary型に変更する
			/// </summary>
			public Dictionary<string, object> ToDict()
			{
				// Uses the same keys the constructor reads, so ToList followed by ParseList
				// reproduces each wave's values.
				return new Dictionary<string, object>() {
					{"id", Id},
					{"rate", Rate},
					{"animation_id", AnimationId},
					{"receive_exp", ReceiveExp},
					{"rate2", Rate2},
					{"index", Index}
				};
			}

			/// <summary>
			/// Dictionaryリスト型に変更する
			/// </summary>
			public static List<object> ToList(List<Wave> list)
			{
				List<object> l = new List<object>();
				foreach (Wave wave in list)
				{
					l.Add(wave.ToDict());
				}
				return l;
			}

            public MasterTeamEnemy MasterTeamEnemy
            {
                get
                {
                    // Unlike MasterStage.MasterTeamEnemyList, nothing is cached here: each read
                    // performs a fresh lookup by this wave's Id and can return null.
                    return CRUDFactory.GetCRUDByModel<MasterTeamEnemy>().FindById(Id);
                }
            }
		}


		/// <summary>
		/// モンスターの経験値ボーナス
		/// </summary>
		public class MonsterValue
		{
			/// <summary>
			/// 体力
			/// </summary>
			public int Hp { get; set; }
			/// <summary>
			/// 攻撃力
			/// </summary>
			public int Atk { get; set; }
			/// <summary>
			/// 防御力
			/// </summary>
			public int Def { get; set; }
			/// <summary>
			/// 素早さ
			/// </summary>
			public int Spd { get; set; }

			/// <summary>
			/// 引数なしのコンストラクタ
			/// </summary>
			public MonsterValue()
			{
			}

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name='data'>
			/// JSONパースして生成したデータ(Dictionary)
			/// </param>
			public MonsterValue(Dictionary<string, object> data)
			{
				// Null data leaves all four stats at zero, the same as a dictionary with every key
				// missing.
				if (data != null)
				{
					Hp = JsonParser.GetInt(data, "hp", 0);
					Atk = JsonParser.GetInt(data, "atk", 0);
					Def = JsonParser.GetInt(data, "def", 0);
					Spd = JsonParser.GetInt(data, "spd", 0);
				}
			}

			/// <summary>
			/// JSONデータを解析して、リストを取得する
			/// </summary>
			/// <returns>
			/// モンスターの経験値ボーナスのリスト
			/// </returns>
			/// <param name='list'>
			/// リストのデータ(List)
			/// </param>
			public static List<MonsterValue> ParseList(List<object> list)
			{
				List<MonsterValue> l = new List<MonsterValue>();
				foreach (object item in list)
				{
					// Same direct cast as Wave.ParseList, so every element must be a dictionary.
					Dictionary<string, object> data = (Dictionary<string, object>)item;
					MonsterValue monsterValue = new MonsterValue(data);
					l.Add(monsterValue);
				}
				return l;
			}

			/// <summary>
			/// Dictionary型に変更する
			/// </summary>
			public Dictionary<string, object> ToDict()
			{
				// The key order differs from the constructor's, but lookups are by key, so a round
				// trip through ParseList is unaffected.
				return new Dictionary<string, object>() {
					{"atk", Atk},
					{"hp", Hp},
					{"def", Def},
					{"spd", Spd}
				};
			}

			/// <summary>
			/// Dictionaryリスト型に変更する
			/// </summary>
			public static List<object> ToList(List<MonsterValue> list)
			{
				List<object> l = new List<object>();
				foreach (MonsterValue monsterValue in list)
				{
					l.Add(monsterValue.ToDict());
				}
				return l;
			}
		}

		/// <summary>
		/// フィーバー初期値のデータ
		/// </summary>
		public class RangeValue
		{
			/// <summary>
			/// FromのProperty
			/// </summary>
			public int From { get; private set; }
			/// <summary>
			/// ToのProperty
			/// </summary>
			public int To { get; private set; }

			/// <summary>
			/// 引数なしのコンストラクタ
			/// </summary>
			public RangeValue()
			{
			}

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name='data'>
			/// JSONパースして生成したデータ(Dictionary)
			/// </param>
			public RangeValue(Dictionary<string, object> data)
			{
				// From and To can only be set inside RangeValue, so the values fixed here stay
				// unchanged afterwards; null data leaves both at zero.
				if (data != null)
				{
					From = JsonParser.GetInt(data, "from", 0);
					To = JsonParser.GetInt(data, "to", 0);
				}
			}

			/// <summary>
			/// JSONデータを解析して、リストを取得する
			/// </summary>
			/// <returns>
			/// フィーバー初期値のリスト
			/// </returns>
			/// <param name='list'>
			/// リストのデータ(List)
			/// </param>
			public static List<RangeValue> ParseList(List<object> list)
			{
				List<RangeValue> l = new List<RangeValue>();
				foreach (object item in list)
				{
					Dictionary<string, object> data = (Dictionary<string, object>)item;
					RangeValue range = new RangeValue(data);
					l.Add(range);
				}
				return l;
			}

			/// <summary>
			/// Dictionary型に変更する
			/// </summary>
			public Dictionary<string, object> ToDict()
			{
				// Writes the same from and to keys the constructor reads, so ToDict output can be
				// fed back into it.
				return new Dictionary<string, object>() {
					{"from", From},
					{"to", To}
				};
			}

			/// <summary>
			/// Dictionaryリスト型に変更する
			/// </summary>
			public static List<object> ToList(List<RangeValue> list)
			{
				List<object> l = new List<object>();
				foreach (RangeValue range in list)
				{
					l.Add(range.ToDict());
				}
				return l;
			}

		}


    }
}
