/*
 * Builds display models for PvP match slots and room members from a player's network record.
 * PvPSlot and PvPRoomMember read ids, names and team placement from the PlayerDto, unpack its
 * CustomData with PlayerData.Deserialize and take thumbnail ids from
 * MultiManager.GetUserMonsterList. A second constructor on each type makes a placeholder for a
 * position with no player. Position 1 in that case is filled from the local user's current team
 * and nickname. Both types keep a three-entry selection list that starts all false and is changed
 * by index.
 */
#region

using System;
using System.Collections.Generic;
using AppData;
using BattleProto;
using Gameprotobuf;

#endregion

namespace PvPData
{
    /// <summary>
    ///     データクラス
    /// </summary>
    [Serializable]
    public class PvPSlot
    {
        // 出場キャラクターが選択状態を保持
        private List<bool> _selected = new List<bool> {false, false, false};

        /// <summary>
        ///     プレイヤーデータから、現在位置のデータを作成
        /// </summary>
        public PvPSlot(PlayerDto player, string monster = "", bool showButton = false, bool die = false, List<string> monsterDie = null)
        {
            // With a null player nothing is assigned: strings stay null, SelectedMonster keeps
            // three false entries and MonsterStatus stays null.
            if (player != null)
            {
                Id = player.Id;
                Name = player.Name;

                // Indexes 0 to 2 require GetUserMonsterList to return at least three monsters; it
                // is called once per line, six times in all.
                MonsterIcon1 = MultiManager.GetUserMonsterList(player)[0].ThumbnailImageId;
                MonsterIcon2 = MultiManager.GetUserMonsterList(player)[1].ThumbnailImageId;
                MonsterIcon3 = MultiManager.GetUserMonsterList(player)[2].ThumbnailImageId;

                // Keeps the full UserMonster objects alongside the thumbnail ids, in the same
                // order.
                MonsterInfo1 = MultiManager.GetUserMonsterList(player)[0];
                MonsterInfo2 = MultiManager.GetUserMonsterList(player)[1];
                MonsterInfo3 = MultiManager.GetUserMonsterList(player)[2];

                // PvPSlotController shows the position label at index Slot minus 1, so this value
                // picks the visible label.
                Slot = (int)player.Slot;
                IsLeader = player.Master;

                // Team feeds IsEmpty and decides whether the controller shows this slot's
                // selections to the local player.
                Team = player.Team;

                // 自分
                var my = MultiManager._Instance.GetMyPlayerDto();
                // ShowMineEffect stays false when the local player record is unavailable.
                if (my != null)
                {
                    ShowMineEffect = Id == my.Id;
                }

                // CustomData carries what PlayerDto lacks: title, rank, ranked-match rank and
                // stars, class icon, guild, ready flag, selections and the monster list.
                var data = PlayerData.Deserialize(player.CustomData);
                Shougou = data.Shougou;
                Rank = data.Rank;

                GachiRank = data.GachiRank;    // ランクマッチランク
                GachiStar = data.GachiStar;    // ランクマッチ星

                ArenaClassIcon = data.ArenaClassIcon;

                GuildId = data.GuildId;
                GuildMark = data.GuildMark;
                GuildName = data.GuildName;

                // Guild membership is decided by GuildId here; for bots it may be turned on again
                // below from GuildName alone.
                if (string.IsNullOrEmpty(GuildId))
                {
                    IsGuildMember = false;
                }
                else
                {
                    IsGuildMember = true;
                    // The player's own slot is never marked as same guild, even though it shares
                    // the guild.
                    if (Id == MultiManager._Instance.Me.Id)
                    {
                        SameGuild = false;
                    }
                    else
                    {
                        // Another player counts as same guild only when the local user's guild is
                        // known and its id matches; having no guild of one's own yields false.
                        var myGuild = SF.Get<GuildService>().GetMyGuildInData();
                        if (myGuild != null)
                        {
                            SameGuild = myGuild.GuildId == GuildId;
                        }
                        else
                        {
                            SameGuild = false;
                        }
                    }
                }

                IsBot = player.Bot;
                // Bots are always ready, get a non-null title and take their good job count from
                // CustomData. Human slots leave GoodjobNum at 0 here and read the ready flag from
                // CustomData.
                if (player.Bot)  // ダミーの場合
                {
                    IsReady = true;
                    if (string.IsNullOrEmpty(Shougou))
                    {
                        Shougou = string.Empty;
                    }

                    GoodjobNum = data.GoodJobNum;

                    // A bot with a guild name but no GuildId is still shown as a guild member.
                    if (!string.IsNullOrEmpty(GuildName))
                    {
                        IsGuildMember = true;
                    }
                }
                else
                {
                    IsReady = data.IsReady;
                }

                // 選択モンスターの設定
                for (var i = 0; i < data.SelectMonster.Count; i++)
                {
                    // Each SelectMonster entry is an index into the three-entry list, so values
                    // outside 0 to 2 throw; e.g. SelectMonster {0, 2} gives {true, false, true}.
                    SelectedMonster[data.SelectMonster[i]] = true;
                }

                // MonsterIcon is set only when the given id matches an entry of ListUserMonster;
                // with an empty id or no match it stays null.
                if (!string.IsNullOrEmpty(monster))
                {
                    foreach (var userMonster in data.ListUserMonster)
                    {
                        if (userMonster.Id == monster)
                        {
                            var userMonsterData = LanbetoProtoBufUltis.ConvertUserMonster(userMonster);
                            MonsterIcon = userMonsterData.ThumbnailImageId;
                            break;
                        }
                    }
                }

                // These values come from the caller, not the player record: the result screen
                // reads ShowButton, and IsDie drives the controller's death effect.
                ShowButton = showButton;

                IsDie = die;

                // MonsterStatus holds one entry per monster in list order: true for alive, false
                // when the id is in monsterDie. With monsterDie null it stays empty. E.g. monsters
                // A, B, C and monsterDie {B} give {true, false, true}.
                MonsterStatus = new List<bool>();

                if (monsterDie != null)
                {
                    var listMonster = MultiManager.GetUserMonsterList(player);
                    for (var i = 0; i < listMonster.Count; i++)
                    {
                        if (monsterDie.Contains(listMonster[i].Id))
                        {
                            MonsterStatus.Add(false);
                        }
                        else
                        {
                            MonsterStatus.Add(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     プレイヤー情報を持っていない場合：ルームデータから情報を作成
        ///     もしくは自分の場合
        /// </summary>
        public PvPSlot(int slot, PlayerTeam team)
        {
            // Id stays null, so IsEmpty is true for every slot built this way, including the local
            // user's slot 1.
            Id = null;
            Shougou = string.Empty;
            Name = string.Empty;
            Rank = 0;
            GoodjobNum = 0;
            MonsterIcon1 = null;
            MonsterIcon2 = null;
            MonsterIcon3 = null;
            Slot = slot;
            IsLeader = false;
            Team = team;
            IsReady = false;
            ArenaClassIcon = null;


            // 自分
            if (slot == 1)
            {
                // Slot 1 is taken as the local user. The current team must hold at least three
                // monsters, and the class icon comes from the common user info.
                MonsterIcon1 = SF.Get<TeamService>().GetCurrentTeam().UserMonsterList[0].ThumbnailImageId;
                MonsterIcon2 = SF.Get<TeamService>().GetCurrentTeam().UserMonsterList[1].ThumbnailImageId;
                MonsterIcon3 = SF.Get<TeamService>().GetCurrentTeam().UserMonsterList[2].ThumbnailImageId;
                Name = MultiManager._Instance.Me.Nickname;


                var userInfoCommon = SF.Get<UserInfoCommonService>();
                ArenaClassIcon = userInfoCommon.GetCurentUserInfoConmmon().ClassIcon;
            }
        }

        /// <summary>
        ///     ユーザーID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        ///     称号ID
        /// </summary>
        public string Shougou { get; private set; }

        /// <summary>
        ///     名前
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        ///     ユーザーランク
        /// </summary>
        public int Rank { get; private set; }

        /// <summary>
        ///     グッドジョブ数
        /// </summary>
        public int GoodjobNum { get; set; }

        /// <summary>
        ///     モンスター１アイコンID
        /// </summary>
        public string MonsterIcon1 { get; private set; }

        /// <summary>
        ///     モンスター２アイコンID
        /// </summary>
        public string MonsterIcon2 { get; private set; }

        /// <summary>
        ///     モンスター３アイコンID
        /// </summary>
        public string MonsterIcon3 { get; private set; }

        /// <summary>
        /// Filled only by the player constructor; null for placeholder slots.
        /// </summary>
        public AppData.UserMonster MonsterInfo1 { get; private set; }

        public AppData.UserMonster MonsterInfo2 { get; private set; }

        public AppData.UserMonster MonsterInfo3 { get; private set; }
        /// <summary>
        /// Thumbnail of the one monster picked by id in the player constructor, separate from the
        /// three team icons.
        /// </summary>
        public string MonsterIcon { get; private set; }

        /// <summary>
        ///     順位
        /// </summary>
        public int Slot { get; set; }

        /// <summary>
        ///     現在位置に人がいない
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(Id) || Team == PlayerTeam.None;

        /// <summary>
        ///     自チームの先鋒
        /// </summary>
        public bool IsLeader { get; set; }

        /// <summary>
        ///     チーム
        /// </summary>
        public PlayerTeam Team { get; set; }

        /// <summary>
        ///     ランクマッチ順位
        /// </summary>
        public int GachiRank { get; set; }

        /// <summary>
        ///     ランクマッチスター
        /// </summary>
        public int GachiStar { get; set; }

        /// <summary>
        /// Taken from CustomData for players. For placeholders it is null, except slot 1, which
        /// uses the local user's class icon.
        /// </summary>
        public string ArenaClassIcon { get; set; }

        /// <summary>
        ///     モンスターの選択状態
        /// </summary>
        public List<bool> SelectedMonster
        {
            // Assigning a new list replaces the three-entry default; GetSelectedNum and index
            // writes then use whatever length was assigned.
            set { _selected = value; }
            get { return _selected; }
        }

        /// <summary>
        ///     きらきらエフェクトを…
        /// </summary>
        public bool ShowMineEffect { get; set; }

        /// <summary>
        ///     次の試合に走れる状態
        /// </summary>
        public bool IsReady { get; set; }

        /// <summary>
        ///     Show AddFriend button and Goodjob electric button
        /// </summary>
        public bool ShowButton { get; set; }

        /// <summary>
        /// プレイヤーすでに死ぬ
        /// </summary>
        public bool IsDie { get; set; }

        /// <summary>
        ///     ミニオン戦闘か
        /// </summary>
        public bool IsBot { get; set; }

        /// <summary>
        /// Monster status
        /// </summary>
        public List<bool> MonsterStatus { get; set; }

        /// <summary>
        /// Billet ID of Guild
        /// </summary>
        public string GuildId { get; set; }

        /// <summary>
        /// Mark ID of GUild
        /// </summary>
        public string GuildMark { get; set; }

        /// <summary>
        /// Name of Guild
        /// </summary>
        public string GuildName { get; set; }

        /// <summary>
        /// Same Guild Flag
        /// </summary>
        public bool SameGuild { get; set; }

        /// <summary>
        /// Guild Member ?
        /// </summary>
        public bool IsGuildMember { get; set; }

        /// <summary>
        /// Counts the true entries of SelectedMonster; e.g. {true, false, true} returns 2.
        /// PvPSlotController compares this with the selectable limit before adding a selection.
        /// </summary>
        public int GetSelectedNum()
        {
            var selectedCount = 0;

            for (var i = 0; i < SelectedMonster.Count; i++)
            {
                if (SelectedMonster[i])
                {
                    selectedCount++;
                }
            }

            return selectedCount;
        }
    }

    /// <summary>
    ///     自分以外のルーム参加者メンバーデータ
    /// </summary>
    [Serializable]
    public class PvPRoomMember
    {
        // 出場キャラクターが選択状態を保持
        private List<bool> _selected = new List<bool> {false, false, false};

        /// <summary>
        /// プレイヤーデータからルームメンバーを作成
        /// </summary>
        public PvPRoomMember(PlayerDto player)
        {
            // Unlike PvPSlot, a room member's team always starts as None, while IsReady, IsLeader
            // and the selection list keep their defaults.
            if (player != null)
            {
                Id = player.Id;
                Name = player.Name;
                Slot = (int)player.Slot;
                Team = PlayerTeam.None; // ルームでのグループ

                var data = PlayerData.Deserialize(player.CustomData);

                // When CustomData deserializes to null, all three icons become empty strings; the
                // monster list is read only after a successful deserialize.
                if (data != null)
                {
                    var monsterList = MultiManager.GetUserMonsterList(player);

                    // Each icon falls back to an empty string when the list is too short, so fewer
                    // than three monsters does not throw; e.g. two monsters leave SubIcon2 empty.
                    if (monsterList.Count > 0)
                    {
                        LeaderIcon = monsterList[0].ThumbnailImageId;
                    }
                    else
                    {
                        LeaderIcon = string.Empty;
                    }

                    if (monsterList.Count > 1)
                    {
                        SubIcon1 = monsterList[1].ThumbnailImageId;
                    }
                    else
                    {
                        SubIcon1 = string.Empty;
                    }

                    if (monsterList.Count > 2)
                    {
                        SubIcon2 = monsterList[2].ThumbnailImageId;
                    }
                    else
                    {
                        SubIcon2 = string.Empty;
                    }
                }
                else
                {
                    LeaderIcon = string.Empty;
                    SubIcon1 = string.Empty;
                    SubIcon2 = string.Empty;
                }
            }
        }

        /// <summary>
        /// プレイヤーが見つからない場合。。
        /// </summary>
        public PvPRoomMember(int position, PlayerTeam team)
        {
            // Id is empty here, so IsEmpty is true for this placeholder even at position 1.
            Id = string.Empty;
            Name = string.Empty;
            Slot = position;
            Team = team; // ルームでのグループ
            LeaderIcon = string.Empty;
            SubIcon1 = string.Empty;
            SubIcon2 = string.Empty;

            // 自分の場合
            if (position == 1)
            {
                // Position 1 is taken as the local user and needs at least three monsters in the
                // current team.
                LeaderIcon = SF.Get<TeamService>().GetCurrentTeam().UserMonsterList[0].ThumbnailImageId;
                SubIcon1 = SF.Get<TeamService>().GetCurrentTeam().UserMonsterList[1].ThumbnailImageId;
                SubIcon2 = SF.Get<TeamService>().GetCurrentTeam().UserMonsterList[2].ThumbnailImageId;
                Name = MultiManager._Instance.Me.Nickname;
            }
        }

        /// <summary>
        /// ユーザーID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// メンバーの名前
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Unlike PvPSlot.IsEmpty, team is not checked; only a missing id counts as empty.
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(Id);

        /// <summary>
        /// リーダーの画像ID
        /// </summary>
        public string LeaderIcon { get; set; }

        /// <summary>
        /// サブの画像ID
        /// </summary>
        public string SubIcon1 { get; set; }

        /// <summary>
        /// サブの画像ID
        /// </summary>
        public string SubIcon2 { get; set; }

        /// <summary>
        /// 次の試合に走れる状態
        /// </summary>
        public bool IsReady { get; set; }

        /// <summary>
        /// モンスターの選択状態
        /// </summary>
        public List<bool> SelectedMonster
        {
            // Starts with the same three-entry all-false default as PvPSlot.
            set { _selected = value; }
            get { return _selected; }
        }

        /// <summary>
        /// 参加人数
        /// </summary>
        public int Slot { get; set; }

        /// <summary>
        /// ルームのチーム
        /// </summary>
        public PlayerTeam Team { get; set; }

        /// <summary>
        /// リーダーか
        /// </summary>
        public bool IsLeader { get; set; }
    }
}
