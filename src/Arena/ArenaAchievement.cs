/*
 * Turns one user arena season record into display strings for an achievement panel. It picks one
 * of three cases: a current panel with no rank yet but played matches, a season that has a rank or
 * plays, and an empty or null season that shows dashes and zeros. sub picks the title suffix: 0 is
 * this season, 1 and 2 are earlier seasons, and 3 is the best-ranking record. isCurrent adds the
 * Pt suffix and the rich-text size tag that the current panel uses. A second constructor copies an
 * instance but swaps the point text, and the read-only properties expose the icon and the season's
 * first three monsters.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Arena
{
    public class ArenaAchievement
    {
        /// <summary>
        /// The branch is chosen from ArenaRank, TotalPlay, isCurrent and sub. After any branch, the
        /// statistic-time check at the end may still overwrite ArenaRank and ArenaPoint for sub 0.
        /// A null season is allowed and falls through to the placeholder branch.
        /// </summary>
        public ArenaAchievement(AppData.UserArenaSeason _userArenaSeason, int sub = 0, bool isCurrent = false)
        {
            UserArenaSeason = _userArenaSeason;

            // Trường hợp interval giữa ranking & battle (chưa vào season mới & đã từng play) và đang show current session
            if (UserArenaSeason != null && UserArenaSeason.ArenaRank == 0 && UserArenaSeason.TotalPlay > 0 && isCurrent && sub == 0)
            {
                if (UserArenaSeason.MasterArenaSeason != null)
                {
                    SeasonId = UserArenaSeason.MasterArenaSeason.Title + "成績";
                }

                // The rank is 0 in this case, so a dash stands in for it. The size tag is Unity
                // rich text, so only the suffix is drawn smaller.
                ArenaRank = "-<size=20>位";
                ArenaPoint = UserArenaSeason.GetArenaPoint.ToString() + "Pt";
                TotalPlay = UserArenaSeason.TotalPlay.ToString();
                TotalWin = UserArenaSeason.TotalWin.ToString();
                TotalLose = UserArenaSeason.TotalLose.ToString();
                TotalDraw = UserArenaSeason.TotalDraw.ToString();
                HighestDamage = UserArenaSeason.HighestDamage.ToString();
                WinContinues = UserArenaSeason.WinContinues.ToString();
                TotalBattle = UserArenaSeason.TotalBattle.ToString();
                TotalGiveUpAndDis = (UserArenaSeason.TotalGiveUp + UserArenaSeason.TotalDisconnect).ToString();

                if (UserArenaSeason.TotalPlay != 0)
                {
                    // The percentage is cut off, not rounded. For example, 7 wins out of 9 plays
                    // is 77.77, which shows as "77%".
                    int winPercent = (int)((float)UserArenaSeason.TotalWin / (float)UserArenaSeason.TotalPlay * 100);
                    WinPercent = winPercent + "%";
                }
                else
                {
                    WinPercent = "0%";
                }
            }
            else
            {
                // This covers a positive rank, or a rank of 0 with plays when the panel is not the
                // current sub-0 one.
                if (UserArenaSeason != null && (UserArenaSeason.ArenaRank > 0 || UserArenaSeason.TotalPlay > 0))
                {

                    if (UserArenaSeason.MasterArenaSeason != null)
                    {
                        // A sub outside 0 to 3 matches no case, so SeasonId stays null.
                        switch (sub)
                        {
                            case 0:
                                SeasonId = UserArenaSeason.MasterArenaSeason.Title + "成績";
                                break;
                            case 1:
                                SeasonId = UserArenaSeason.MasterArenaSeason.Title + "成績(前回)";
                                break;
                            case 2:
                                SeasonId = UserArenaSeason.MasterArenaSeason.Title + "成績(前々回)";
                                break;
                            case 3:
                                SeasonId = "最高ランキング成績";
                                break;
                        }
                    }


                    // A rank of 0 means unranked and is shown as a dash.
                    string rank = UserArenaSeason.ArenaRank.ToString();



                    if (UserArenaSeason.ArenaRank == 0)
                    {
                        rank = "-";
                    }

                    // For example, rank 12 with 350 points shows "12<size=20>位" and "350Pt" on the
                    // current panel, and "12位" and "350" elsewhere.
                    if (isCurrent)
                    {
                        ArenaRank = rank + "<size=20>位";
                        ArenaPoint = UserArenaSeason.GetArenaPoint.ToString() + "Pt";
                    }
                    else
                    {
                        ArenaRank = rank + "位";
                        ArenaPoint = UserArenaSeason.GetArenaPoint.ToString();
                    }
                    TotalPlay = UserArenaSeason.TotalPlay.ToString();
                    TotalWin = UserArenaSeason.TotalWin.ToString();
                    TotalLose = UserArenaSeason.TotalLose.ToString();
                    TotalDraw = UserArenaSeason.TotalDraw.ToString();
                    HighestDamage = UserArenaSeason.HighestDamage.ToString();
                    WinContinues = UserArenaSeason.WinContinues.ToString();
                    TotalBattle = UserArenaSeason.TotalBattle.ToString();
                    TotalGiveUpAndDis = (UserArenaSeason.TotalGiveUp + UserArenaSeason.TotalDisconnect).ToString();

                    if (UserArenaSeason.TotalPlay != 0)
                    {
                        // This is the same cut-off percentage as the first branch: 3 wins in 4
                        // plays gives 75%.
                        int winPercent = (int)((float)UserArenaSeason.TotalWin / (float)UserArenaSeason.TotalPlay * 100);
                        WinPercent = winPercent + "%";
                    }
                    else
                    {
                        WinPercent = "0%";
                    }
                }
                else
                {
                    // Here rank and plays are both zero or less. The class is set to NONE on the
                    // season object that was passed in, so anyone else holding that object sees
                    // the change.
                    if (UserArenaSeason != null)
                    {
                        UserArenaSeason.ArenaClass = ArenaClassType.NONE;
                    }

                    if (UserArenaSeason != null && UserArenaSeason.MasterArenaSeason != null)
                    {
                        // The titles match the ranked branch, so the panel header looks the same
                        // whether or not the season has data.
                        switch (sub)
                        {
                            case 0:
                                SeasonId = UserArenaSeason.MasterArenaSeason.Title + "成績";
                                break;
                            case 1:
                                SeasonId = UserArenaSeason.MasterArenaSeason.Title + "成績(前回)";
                                break;
                            case 2:
                                SeasonId = UserArenaSeason.MasterArenaSeason.Title + "成績(前々回)";
                                break;
                            case 3:
                                SeasonId = "最高ランキング成績";
                                break;
                        }
                    }
                    else
                    {
                        // With no season or no master season, a dash replaces the season title but
                        // the sub suffix is kept.
                        switch (sub)
                        {
                            case 0:
                                SeasonId = "-成績";
                                break;
                            case 1:
                                SeasonId = "-成績(前回)";
                                break;
                            case 2:
                                SeasonId = "-成績(前々回)";
                                break;
                            case 3:
                                SeasonId = "最高ランキング成績";
                                break;
                        }
                    }
                    if (isCurrent)
                    {
                        ArenaRank = "-<size=20>位";
                        ArenaPoint = "0Pt";
                    }
                    else
                    {
                        ArenaRank = "-位";
                        ArenaPoint = "0";
                    }

                    // All counters default to "0". When a season exists, only the play count and
                    // the give-up plus disconnect total are read from it.
                    TotalPlay = "0";
                    TotalWin = "0";
                    TotalLose = "0";
                    TotalDraw = "0";
                    HighestDamage = "0";
                    WinContinues = "0";
                    TotalBattle = "0";
                    TotalGiveUpAndDis = "0";

                    if (UserArenaSeason != null)
                    {
                        TotalPlay = UserArenaSeason.TotalPlay.ToString();
                        TotalGiveUpAndDis = (UserArenaSeason.TotalGiveUp + UserArenaSeason.TotalDisconnect).ToString();

                    }

                    // No win rate is computed here, which also avoids dividing by a play count of
                    // zero.
                    WinPercent = "0%";
                }

            }

            // This runs after every branch, even with a null season. During the statistic time,
            // the sub-0 panel always shows a dash rank and "0Pt" in the current-panel format.
            if (sub == 0 && SF.Get<ArenaService>().GetArenaSeasonTime(false) == ArenaSeasonTime.STATISTIC_TIME)
            {
                ArenaRank = "-<size=20>位";
                ArenaPoint = "0Pt";
            }
        }

        /// <summary>
        /// The season reference, labels and stats are copied from the given instance and only
        /// ArenaPoint is replaced. The statistic-time override is not re-applied, so the given
        /// point text is what is shown.
        /// </summary>
        public ArenaAchievement(string point, ArenaAchievement ArenaAchievement)
        {
            this.UserArenaSeason = ArenaAchievement.UserArenaSeason;
            this.SeasonId = ArenaAchievement.SeasonId;
            this.ArenaRank = ArenaAchievement.ArenaRank;
            this.ArenaPoint = point;
            this.TotalPlay = ArenaAchievement.TotalPlay;
            this.TotalWin = ArenaAchievement.TotalWin;
            this.TotalLose = ArenaAchievement.TotalLose;
            this.TotalDraw = ArenaAchievement.TotalDraw;
            this.HighestDamage = ArenaAchievement.HighestDamage;
            this.WinContinues = ArenaAchievement.WinContinues;
            this.WinPercent = ArenaAchievement.WinPercent;
            this.TotalBattle = ArenaAchievement.TotalBattle;
            this.TotalGiveUpAndDis = ArenaAchievement.TotalGiveUpAndDis;
        }

        #region Object
        public AppData.UserArenaSeason UserArenaSeason { get; set; }
        public string SeasonId { get; set; }
        public string ArenaRank { get; set; }
        public string ArenaPoint { get; set; }
        public string TotalPlay { get; set; }
        public string TotalWin { get; set; }
        public string TotalLose { get; set; }
        public string TotalDraw { get; set; }
        public string HighestDamage { get; set; }
        public string WinContinues { get; set; }
        public string WinPercent { get; set; }
        public string TotalBattle { get; set; }
        public string TotalGiveUpAndDis { get; set; }

        /// <summary>
        /// This is true for a positive rank, or for a rank of 0 with at least one play. A null
        /// season gives false.
        /// </summary>
        public bool IsHaveInfo
        {
            get
            {
                if ((UserArenaSeason != null && UserArenaSeason.ArenaRank > 0) ||
                    (UserArenaSeason != null && UserArenaSeason.ArenaRank == 0 && UserArenaSeason.TotalPlay > 0))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Null or unranked seasons give an empty string, so IsHaveIcon is false. Otherwise the
        /// service looks the icon up by season id and arena class.
        /// </summary>
        public string IconClass
        {
            get
            {
                if (UserArenaSeason == null || UserArenaSeason.ArenaRank <= 0)
                    return string.Empty;

                return SF.Get<ArenaService>().GetIconClass(UserArenaSeason.SeasonId, UserArenaSeason.ArenaClass);
            }
        }

        public bool IsHaveIcon
        {
            get
            {
                return !string.IsNullOrEmpty(IconClass);
            }
        }

        /// <summary>
        /// UserMonster1, 2 and 3 return list entries 0, 1 and 2 once the list is long enough. A
        /// null season, a null list or a short list gives null.
        /// </summary>
        public AppData.UserMonster UserMonster1
        {
            get
            {
                if (UserArenaSeason != null && UserArenaSeason.MonsterList != null && UserArenaSeason.MonsterList.Count > 0)
                    return UserArenaSeason.MonsterList[0];

                return null;
            }
        }

        public AppData.UserMonster UserMonster2
        {
            get
            {
                if (UserArenaSeason != null && UserArenaSeason.MonsterList != null && UserArenaSeason.MonsterList.Count > 1)
                    return UserArenaSeason.MonsterList[1];

                return null;
            }
        }

        public AppData.UserMonster UserMonster3
        {
            get
            {
                if (UserArenaSeason != null && UserArenaSeason.MonsterList != null && UserArenaSeason.MonsterList.Count > 2)
                    return UserArenaSeason.MonsterList[2];

                return null;
            }
        }
        #endregion
    }
}
