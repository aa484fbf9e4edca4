/*
 * Builds the text for an achievement status screen from the user achievement record and the user
 * info record. Each group of statistics becomes one newline-separated string per bound property,
 * so the view can show the values as stacked lines. PassParams builds most of these strings: it
 * raises play counts to at least the matching clear counts, derives the win percentages, and fills
 * the favourite monster list and labels. BeforeShow then formats the title text and calls
 * GetHeroesChallengeAchievement to build the guild and personal ranking blocks. Every property
 * setter stores its value and calls NotifyProperty under the property's own name.
 */
#define LOGGER

using System;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using TMPro;
using UnityEngine;

/// <summary>
///ステータスSceneドキュメント
/// </summary>
public class SceneAchievementViewModel : SceneContext {
    /// <summary>
    /// 改行
    /// </summary>
    private const string enter = "\n";


    //ランク表記
    [SerializeField]
    private string _rankTitle = string.Empty;

    //Customデータ
    [SerializeField]
    private string _custom = string.Empty;

    //カスタムクエストデータ
    [SerializeField]
    private string _questCustom = string.Empty;

    /// <summary>
    /// 最大ダメージ
    /// </summary>
    [SerializeField]
    private string _maxdamage = string.Empty;

    /// <summary>
    ///マルチプレイデータ
    /// </summary>
    [SerializeField]
    private string _questMulti = string.Empty;

    /// <summary>
    /// モンスターデータ
    /// </summary>
    [SerializeField]
    private string _monster = string.Empty;

    /// <summary>
    /// モンスターボックスの下に表示される（最大所持数文字列）
    /// </summary>
    [SerializeField]
    private string _downTextMonster = string.Empty;

    /// <summary>
    /// 対戦成績テキスト
    /// </summary>
    [SerializeField]
    private string _pvpText = string.Empty;

    /// <summary>
    /// 到達エリア名
    /// </summary>
    [SerializeField]
    private string _areaName = string.Empty;

    /// <summary>
    /// 最高到達称号？名
    /// </summary>
    [SerializeField]
    private string _highestRankName = string.Empty;
    /// <summary>
    /// 最もダメージを出したモンスター
    /// </summary>
    [SerializeField]
    private AppData.UserMonster _bestMonster = null;

    /// <summary>
    /// あり練ランクテキスト
    /// </summary>
    [SerializeField]
    private string _arenaHeighestRank = string.Empty;

    /// <summary>
    /// あり練戦績テキスト
    /// </summary>
    [SerializeField]
    private string _gachiInfo = string.Empty;

    /// <summary>
    /// ベストクラス
    /// </summary>
    [SerializeField]
    private string _bestClass = string.Empty;

    /// <summary>
    /// クラスアイコンを表示するかどうか
    /// </summary>
    [SerializeField]
    private bool _isShowIconBestClass = false;

    /// <summary>
    /// お気に入りモンスターリスト
    /// </summary>
    public ObservableCollection<AppData.UserMonster> FavoriteMonsters = new ObservableCollection<AppData.UserMonster>();

    /// <summary>
    /// These field initializers resolve each service through SF.Get once, when the instance is
    /// constructed. The methods below reuse these references instead of looking the services up
    /// again.
    /// </summary>
    private AchievementService achievementService = SF.Get<AchievementService>();

    private UserInfoService userInfoService = SF.Get<UserInfoService>();

    private UserInfoCommonService userInfoCommonService = SF.Get<UserInfoCommonService>();

    private MonsterService monsterService = SF.Get<MonsterService>();

    private UserShougouService userShougoService = SF.Get<UserShougouService>();

    /// <summary>
    /// お気に入りモンスター使用回数表示
    /// </summary>
    public List<TextMeshProUGUI> favoriteMonsterUsedTimes = new List<TextMeshProUGUI>();

    /// <summary>
    /// Set in BeforeShow from the head and tail titles, with the padding rule applied there.
    /// </summary>
    public string RankTitle
    {
        get
        {
            return _rankTitle;
        }
        set
        {
            _rankTitle = value;
            NotifyProperty("RankTitle", value);
        }
    }

    public string Custom
    {
        get
        {
            return _custom;
        }
        set
        {
            _custom = value;
            NotifyProperty("Custom", value);
        }
    }

    /// <summary>
    /// Holds nine lines in a fixed order, and the string ends with a trailing newline because the
    /// last value is also followed by enter.
    /// </summary>
    public string QuestCustom
    {
        get
        {
            return _questCustom;
        }

        set
        {
            _questCustom = value;
            NotifyProperty("QuestCustom", value);
        }
    }

    public string MaxDamage
    {
        get
        {
            return _maxdamage;
        }

        set
        {
            _maxdamage = value;
            NotifyProperty("MaxDamage", value);
        }
    }

    public string QuestMulti
    {
        get
        {
            return _questMulti;
        }

        set
        {
            _questMulti = value;
            NotifyProperty("QuestMulti", value);
        }
    }

    public string Monster
    {
        get
        {
            return _monster;
        }

        set
        {
            _monster = value;
            NotifyProperty("Monster", value);
        }
    }

    /// <summary>
    /// Two lines: TotalBeRetal first, then TotalRetal.
    /// </summary>
    public string DownTextMonster
    {
        get
        {
            return _downTextMonster;
        }
        set
        {
            _downTextMonster = value;
            NotifyProperty("DownTextMonster", value);
        }
    }

    /// <summary>
    /// Four lines: plays, wins, plays minus wins, and the rounded win rate with a percent sign.
    /// </summary>
    public string PvpText
    {
        get
        {
            return _pvpText;
        }

        set
        {
            _pvpText = value;
            NotifyProperty("PvpText", value);
        }
    }

    public string AreaName
    {
        get
        {
            return _areaName;
        }

        set
        {
            _areaName = value;
            NotifyProperty("AreaName", value);
        }
    }

    public string HighestRankName
    {
        get
        {
            return _highestRankName;
        }

        set
        {
            _highestRankName = value;
            NotifyProperty("HighestRankName", value);
        }
    }

    /// <summary>
    /// Stays null unless PassParams finds a usable monster id in UserMonsterMaxDamage.
    /// </summary>
    public AppData.UserMonster BestMonster
    {
        get
        {
            return _bestMonster;
        }

        set
        {
            _bestMonster = value;
            NotifyProperty("BestMonster", value);
        }
    }

    public string ArenaHeighestRank
    {
        get
        {
            return _arenaHeighestRank;
        }

        set
        {
            _arenaHeighestRank = value;
            NotifyProperty("ArenaHeighestRank", value);
        }
    }

    /// <summary>
    /// Either a fixed eight-line zero block or eight lines built from arena totals, depending on
    /// whether any arena play exists.
    /// </summary>
    public string GachiInfo
    {
        get
        {
            return _gachiInfo;
        }

        set
        {
            _gachiInfo = value;
            NotifyProperty("GachiInfo", value);
        }
    }

    /// <summary>
    /// Starts each PassParams as a newline plus GameDefine.NONE_FIELD, and is replaced by the
    /// ArenaService icon value when a highest class is recorded.
    /// </summary>
    public string BestClass
    {
        get
        {
            return _bestClass;
        }

        set
        {
            _bestClass = value;
            NotifyProperty("BestClass", value);
        }
    }

    /// <summary>
    /// True only when the icon value returned by ArenaService is non-empty.
    /// </summary>
    public bool IsShowIconBestClass
    {
        get
        {
            return _isShowIconBestClass;
        }

        set
        {
            _isShowIconBestClass = value;
            NotifyProperty("IsShowIconBestClass", value);
        }
    }

    /// <summary>
    /// モンスターチート表示フラグ.
    /// </summary>
    public bool IsShowCheatMonster {
        get {
            // Reads the game setting every time it is accessed. There is no setter, so
            // NotifyProperty is never raised for it.
            return AppData.GameSetting.IsShowCheatMonster();
        }
    }

    /// <summary>
    /// 画面ロード前の処理
    /// </summary>
    public override void BeforeLoad() {
        // The base load runs first, and then the title service runs CheckUnlockShougou before the
        // screen loads.
        base.BeforeLoad();
        userShougoService.CheckUnlockShougou();
    }

    /// <summary>
    /// フッタータブの識別用
    /// </summary>
    protected override FooterButtonType ActiveFooterButton {
        get {
            return FooterButtonType.MENU;
        }
    }

    /// <summary>
    /// Both records are dereferenced below without further checks, so they must exist when this
    /// runs.
    /// </summary>
    public override void PassParams(params object[] args) {
        base.PassParams(args);
        var userAchievement = this.achievementService.FindOne();
        var userinfo = this.userInfoService.FindOne();
        if (userAchievement == null) {
            userAchievement = this.achievementService.FindOne();
        }

        //Custom：1 称号
        //Custom：2 連続ログイン日数
        //Custom：3 ログイン累計日数
        //Custom：4 フレンドと一緒に遊んだ回数
        //Custom：5 獲得ゴールド
        //Custom：6 入手経験値
        //Custom：7 Good job回数

        this.Custom = userinfo.Rank + SceneAchievementViewModel.enter
                    + userAchievement.ConsecutiveLoginDays + SceneAchievementViewModel.enter
                    + userAchievement.TotalLoginDays + SceneAchievementViewModel.enter
                    + userAchievement.TotalFriendPoint + SceneAchievementViewModel.enter
                    + userAchievement.TotalGoldAcquired + SceneAchievementViewModel.enter
                    + userAchievement.TotalEXPEarned + SceneAchievementViewModel.enter
                    + userinfo.GoodJob;

        //クリア回数がプレイ回数を超えている場合はプレイ回数を補正する
        int totalClear = userAchievement.TotalClear + userAchievement.TotalClearPerfect;
        // The ultimate clear total pairs TotalUltimateClear with TotalRevolutionPerfectClear, and
        // that sum is also shown on its own later in QuestCustom.
        int totalExcellentClear = userAchievement.TotalExcellentClear + userAchievement.TotalExcellentPerfectClear;
        int totalUltimateClear = userAchievement.TotalUltimateClear + userAchievement.TotalRevolutionPerfectClear;
        // The play count is raised to match the clears. For example, TotalClear 5 plus
        // TotalClearPerfect 3 gives 8; with TotalPlay 6, TotalPlay becomes 8. The same rule
        // follows for the excellent and ultimate pairs.
        if (totalClear > userAchievement.TotalPlay) {
            userAchievement.TotalPlay = totalClear;
        }
        
        if(totalExcellentClear > userAchievement.TotalExcellentPlay){
            userAchievement.TotalExcellentPlay = totalExcellentClear;
        }

        if (totalUltimateClear > userAchievement.TotalUltimatePlay) {
            userAchievement.TotalUltimatePlay = totalUltimateClear;
        }

        //カスタムクエストの合計   
        //[実績ステータス画面] 
        //Quest_Custom：1 合計クエストに挑戦した回数
        //Quest_Custom：2 合計上級ミッションに挑戦した回数
        //Quest_Custom：3 合計CHAOSクエストに挑戦した回数
        //Quest_Custom：4 合計クエストミッションにクリアした回数
        //Quest_Custom：5 合計上級ミッションをクリアした回数
        //Quest_Custom：6 合計CHAOSクエストをクリアした回数
        //Quest_Custom：7 合計（ノーミスクリア） ※クリアのみ
        //Quest_Custom：8 合計（ノーミスクリア） ※上級ミッションとメインのみ
        //Quest_Custom：9 4連ドラ出現回数Max
        this.QuestCustom = userAchievement.TotalPlay + SceneAchievementViewModel.enter
                         + userAchievement.TotalUltimatePlay + SceneAchievementViewModel.enter
                         + userAchievement.TotalExcellentPlay + SceneAchievementViewModel.enter
                         + totalClear + SceneAchievementViewModel.enter
                         + totalUltimateClear + SceneAchievementViewModel.enter
                         + totalExcellentClear + SceneAchievementViewModel.enter
                         + userAchievement.TotalClearPerfect + SceneAchievementViewModel.enter
                         + userAchievement.TotalRevolutionPerfectClear + SceneAchievementViewModel.enter
                         + userAchievement.NumberDriverModeMaxSet + SceneAchievementViewModel.enter;

        this.MaxDamage = userAchievement.MaxDamage.ToString();

        // Two lines: area name, then stage name.
        this.AreaName = userAchievement.AreaName + enter + userAchievement.StageName;

        // Three lines: multiplayer total, host count, guest count.
        this.QuestMulti = userAchievement.TotalPlayMuti + enter
                        + userAchievement.TotalPlayHost + enter
                        + userAchievement.TotalPlayGuest;


        //進化＆合成の回数？
        this.Monster = userAchievement.TotalEvolution + enter
                     + userAchievement.TotalFusion + enter
                     + userAchievement.TotalMonsterLimitOver;

        // Uses a literal "\n", which is the same text as the enter constant.
        this.DownTextMonster = userAchievement.TotalBeRetal + "\n" + userAchievement.TotalRetal;

        // Stays "0%" when there are no plays, which also keeps the division below from running
        // with a zero divisor.
        string pvpRate = "0%";
        if (userAchievement.TotalEvraRioPlayTimes > 0) {
            // The division is done in float and then widened to double. For example, 7 wins of 9
            // plays gives 77.77, which Math.Round turns into 78. Math.Round uses banker's rounding
            // by default, so 1 of 8 gives 12.5, which becomes 12.
            double result = ((float)userAchievement.TotalWinEvraRioMode / (float)userAchievement.TotalEvraRioPlayTimes) * 100;
            result = System.Math.Round(result, 0);
            pvpRate = result + "%";
        }

        // The third line is derived rather than stored. For example, 9 plays minus 7 wins gives 2.
        this.PvpText = userAchievement.TotalEvraRioPlayTimes //WaiWai回数
                     + enter
                     + userAchievement.TotalWinEvraRioMode //WaiWai勝利回数
                     + enter
                     + (userAchievement.TotalEvraRioPlayTimes - userAchievement.TotalWinEvraRioMode)
                     + enter
                     + pvpRate;//勝率

        this.HighestRankName = userAchievement.HighestRankName;


        // A null or empty id, or the string "0", is treated as "no monster", and BestMonster then
        // keeps its previous value.
        if (!string.IsNullOrEmpty(userAchievement.UserMonsterMaxDamage) && userAchievement.UserMonsterMaxDamage != "0") {
            this.BestMonster = monsterService.NewMonsterToShowDetail(userAchievement.UserMonsterMaxDamage);
        }

        // Each label shows the count of the monster at the same position in MostMonsterUsing,
        // followed by GameDefine.MONSTER_UNIT. For example, with 3 labels and 2 entries, the third
        // label is cleared. Entries beyond the number of labels appear only in FavoriteMonsters.
        for (int i = 0; i < this.favoriteMonsterUsedTimes.Count; i++) {
            if (i < userAchievement.MostMonsterUsing.Count) {
                this.favoriteMonsterUsedTimes[i].text = userAchievement.MostMonsterUsing[i].Num + GameDefine.MONSTER_UNIT;
            } else {
                this.favoriteMonsterUsedTimes[i].text = string.Empty;
            }
        }

        // The list is cleared first so that calling PassParams again does not append the same
        // monsters a second time.
        this.FavoriteMonsters.Clear();
        foreach (CommonObj.ObjNum objNum in userAchievement.MostMonsterUsing) {
            this.FavoriteMonsters.Add(this.monsterService.NewMonsterToShowDetail(objNum.Id));
        }

        // Both values are reset to defaults before the arena branches, so values from an earlier
        // PassParams call cannot remain.
        this.IsShowIconBestClass = false;
        this.BestClass = "\n" + GameDefine.NONE_FIELD;
        // With no arena plays, rank and stats use fixed placeholder text, and the win-rate
        // division is skipped.
        if (userAchievement.ArenaTotalPlay == 0) {
            this.ArenaHeighestRank = GameDefine.NONE_FIELD + GameDefine.RANK_FIELD;
            this.GachiInfo = "0\n0\n0\n0\n0\n0\n0%\n0";
        } else {
            // A highest ranking of 0 is shown as GameDefine.NONE_FIELD rather than as the number.
            string rank = userAchievement.ArenaHighestRanking == 0 ? GameDefine.NONE_FIELD : userAchievement.ArenaHighestRanking.ToString();
            // Same float-then-round rule as the WaiWai rate. For example, 3 wins of 4 plays gives
            // 75.
            double result = ((float)userAchievement.ArenaTotalWin / (float)userAchievement.ArenaTotalPlay) * 100;
            result = System.Math.Round(result, 0);

            this.ArenaHeighestRank = rank + GameDefine.RANK_FIELD;
            // Eight lines: plays, battles, wins, losses, draws, give-ups plus disconnects combined
            // into one line, rounded win rate with a percent sign, and highest damage.
            this.GachiInfo = userAchievement.ArenaTotalPlay
                           + enter
                           + userAchievement.ArenaTotalBattle
                           + enter
                           + userAchievement.ArenaTotalWin
                           + enter
                           + userAchievement.ArenaTotalLose
                           + enter
                           + userAchievement.ArenaTotalDraw
                           + enter
                           + (userAchievement.ArenaTotalGiveUp + userAchievement.ArenaTotalDisconnect)
                           + enter
                           + result
                           + "%"
                           + enter
                           + userAchievement.ArenaHighestDamage;
        }

        // The icon value is looked up by both season id and class. If it comes back empty,
        // BestClass becomes empty and the icon flag stays false.
        if (userAchievement.ArenaHighestClass != ArenaClassType.NONE) {
            this.BestClass = SF.Get<ArenaService>().GetIconClass(userAchievement.ArenaHighestClassSeasonId, userAchievement.ArenaHighestClass);

            if (!string.IsNullOrEmpty(this.BestClass)) {
                this.IsShowIconBestClass = true;
            }
        }
    }

    /// <summary>
    /// ビジュアルを表示する直前の処理
    /// </summary>
    public override void BeforeShow() {
        base.BeforeShow();

        //単体称号なら特殊処理
        if (userShougoService.GetHeadTitle() == string.Empty) {
            this.RankTitle = userShougoService.GetTailTitle();
        } else {
            // Head and tail are joined by a single space, which the split below relies on.
            this.RankTitle = userShougoService.GetHeadTitle() + " " + userShougoService.GetTailTitle();
        }
        string spaceString = string.Empty;
        // The padding depends on the length of the joined text, including that joining space. For
        // example, "AB CD" has length 5, which is odd, so it becomes "AB   CD" with three spaces;
        // even lengths get four spaces.
        if (this.RankTitle.Length % 2 == 1) {
            spaceString = "   ";
        } else {
            spaceString = "    ";
        }
        string[] temp = this.RankTitle.Split(' ');
        // A title with no space, such as a tail-only title, is left as is. When there are more
        // spaces, only the first two pieces are kept.
        if (temp.Length > 1) {
            this.RankTitle = temp[0] + spaceString + temp[1];
        }

        // The service's first-play flag is cleared once this screen has been shown.
        if (userShougoService.isFirstPlay) {
            userShougoService.isFirstPlay = false;
        }
        // The HeroesChallenge texts are rebuilt on every show, after the title formatting.
        GetHeroesChallengeAchievement();
    }

    /// <summary>
    /// このSceneをリセットする
    /// </summary>
    public void ResetScene() {

    }

    #region 公民館イベント

    /// <summary>
    /// 公民館称号ボタンタップ時
    /// </summary>
    public void OnChangeTitle() {
        // Moves to the title selection screen.
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_RANK_NAME);
    }
    
    public void CheatButton()
    {
        // Opens the custom dialog named DIALOG_CHEAT_FOR_MONSTER.
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CHEAT_FOR_MONSTER);
    }
    #endregion

    #region HeroesChallenge

    private string _achievementHeroesChallengeGuild;
    /// <summary>
    /// Three lines: guild name, guild rank, guild score, each followed by a newline.
    /// </summary>
    public string AchievementHeroesChallengeGuild
    {
        get { return this._achievementHeroesChallengeGuild; }
        set
        {
            this._achievementHeroesChallengeGuild = value;
            NotifyProperty("AchievementHeroesChallengeGuild", this._achievementHeroesChallengeGuild);
        }
    }

    private string _achievementHeroesChallengePersonal;
    /// <summary>
    /// Thirteen lines: personal rank, personal score, battle count, then rank and score for each of
    /// five attributes. The last line has no trailing newline.
    /// </summary>
    public string AchievementHeroesChallengePersonal
    {
        get { return this._achievementHeroesChallengePersonal; }
        set
        {
            this._achievementHeroesChallengePersonal = value;
            NotifyProperty("AchievementHeroesChallengePersonal", this._achievementHeroesChallengePersonal);
        }
    }
    /// <summary>
    /// This method fetches the achievement record itself, so it does not depend on PassParams
    /// having run. Because each += goes through the property setter, NotifyProperty fires after
    /// every step, and bound views briefly see partial strings.
    /// </summary>
    public void GetHeroesChallengeAchievement()
    {
        var userAchievement = this.achievementService.FindOne();

        //[実績ステータス画面][HeroesChallenge]ギルド名
        AchievementHeroesChallengeGuild = (string.IsNullOrEmpty(userAchievement.GuildName) == true ? GameDefine.NONE_FIELD : userAchievement.GuildName) + "\n";
        //[実績ステータス画面][HeroesChallenge]ギルド順位
        AchievementHeroesChallengeGuild += (userAchievement.GuildRanking <= 0 ? GameDefine.NONE_FIELD : userAchievement.GuildRanking.ToString()) + GameDefine.RANK_FIELD + "\n";
        //[実績ステータス画面][HeroesChallenge]ギルドスコア
        AchievementHeroesChallengeGuild += userAchievement.GuildScore.ToString() + GameDefine.SCORE_FIELD + "\n";

        //[実績ステータス画面][HeroesChallenge]個人順位
        AchievementHeroesChallengePersonal = (userAchievement.PersonalRanking <= 0 ? GameDefine.NONE_FIELD : userAchievement.PersonalRanking.ToString()) + GameDefine.RANK_FIELD + "\n";
        //[実績ステータス画面][HeroesChallenge]個人スコア
        AchievementHeroesChallengePersonal += userAchievement.PersonalScore.ToString() + GameDefine.SCORE_FIELD + "\n";
        //[実績ステータス画面][HeroesChallenge]合計チャレンジ回数
        AchievementHeroesChallengePersonal += userAchievement.TotalHeroesChallengeBattle.ToString() + "\n";

        //[実績ステータス画面][HeroesChallenge]炎属性の順位
        AchievementHeroesChallengePersonal += (userAchievement.RankingFire <= 0 ? GameDefine.NONE_FIELD : userAchievement.RankingFire.ToString()) + GameDefine.RANK_FIELD + "\n";
        //[実績ステータス画面][HeroesChallenge]炎属性のスコア
        AchievementHeroesChallengePersonal += userAchievement.ScoreFire.ToString() + GameDefine.SCORE_FIELD + "\n";

        //[実績ステータス画面][HeroesChallenge]水属性の順位
        AchievementHeroesChallengePersonal += (userAchievement.RankingWater <= 0 ? GameDefine.NONE_FIELD : userAchievement.RankingWater.ToString()) + GameDefine.RANK_FIELD + "\n";
        //[実績ステータス画面][HeroesChallenge]水属性のスコア
        AchievementHeroesChallengePersonal += userAchievement.ScoreWater.ToString() + GameDefine.SCORE_FIELD + "\n";

        //[実績ステータス画面][HeroesChallenge]木属性の順位
        AchievementHeroesChallengePersonal += (userAchievement.RankingTree <= 0 ? GameDefine.NONE_FIELD : userAchievement.RankingTree.ToString()) + GameDefine.RANK_FIELD + "\n";
        //[実績ステータス画面][HeroesChallenge]木属性のスコア
        AchievementHeroesChallengePersonal += userAchievement.ScoreTree.ToString() + GameDefine.SCORE_FIELD + "\n";

        //[実績ステータス画面][HeroesChallenge]光属性の順位
        AchievementHeroesChallengePersonal += (userAchievement.RankingLight <= 0 ? GameDefine.NONE_FIELD : userAchievement.RankingLight.ToString()) + GameDefine.RANK_FIELD + "\n";
        //[実績ステータス画面][HeroesChallenge]光属性のスコア
        AchievementHeroesChallengePersonal += userAchievement.ScoreLight.ToString() + GameDefine.SCORE_FIELD + "\n";

        //[実績ステータス画面][HeroesChallenge]闇属性の順位
        AchievementHeroesChallengePersonal += (userAchievement.RankingDark <= 0 ? GameDefine.NONE_FIELD : userAchievement.RankingDark.ToString()) + GameDefine.RANK_FIELD + "\n";
        //[実績ステータス画面][HeroesChallenge]闇属性のスコア
        AchievementHeroesChallengePersonal += userAchievement.ScoreDark.ToString() + GameDefine.SCORE_FIELD;
    }

    #endregion
}
