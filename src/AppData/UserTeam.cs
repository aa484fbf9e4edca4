/*
 * Stores the ordered list of user monster ids that make up a team and serializes that list.
 * UserMonsterList rebuilds the monster objects through MonsterService on every read, so each Total
 * property performs fresh lookups each time it reads the list. The plain totals sum HP, ATK, DEF
 * and SPEED over the non-null slots. The arena totals scale each monster's stat by LimitDameArena,
 * a ratio that shrinks the team to the current arena season's total damage limit. TeamName builds
 * the key used to store the team in PlayerPrefs.
 */
#region

using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

#endregion

namespace AppData
{
    public class UserTeam : BaseModel, JsonSerializer, UserModel
    {
        public UserTeam()
        {
        }

        /// <summary>
        /// Id của từng monster trong team theo thứ tự
        /// </summary>
        public List<string> UserMonsterIdList { get; set; }

        /// <summary>
        /// Replaced on every read of UserMonsterList, so it only holds the most recently built
        /// list.
        /// </summary>
        private List<UserMonster> _userMonsterList;

        public List<UserMonster> UserMonsterList
        {
            get
            {
                // Each read builds a new list with one entry per id. An empty-string id becomes a
                // null entry, so positions still match team slots. A null or empty id list gives
                // an empty list.
                _userMonsterList = new List<UserMonster>();
                if (UserMonsterIdList != null && UserMonsterIdList.Count > 0)
                    for (var i = 0; i < UserMonsterIdList.Count; i++)
                        _userMonsterList.Add(UserMonsterIdList[i] != string.Empty
                            ? SF.Get<MonsterService>().GetUserMonsterById(UserMonsterIdList[i].ToString(), false)
                            : null);
                return _userMonsterList;
            }
        }

        public void Refresh()
        {
            _userMonsterList = null;
        }

        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            return Json.Serialize(ToDict());
        }

        public Dictionary<string, object> ToDict()
        {
            var dict = GetDefaultDict();
            dict.Add("id", Id);
            dict.Add("user_monster_id_list", UserMonsterIdList);
            return dict;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            if (dict != null) ParseObject(dict);
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data == null) return;
            ParseDefaultData(data);
            Id = JsonParser.GetString(data, "id", string.Empty);
            // The default is null, so a missing key leaves the list null. UserMonsterList then
            // treats the team as empty.
            UserMonsterIdList = JsonParser.GetListString(data, "user_monster_id_list", null);
        }

        public long TotalHP
        {
            get
            {
                // Sums into a long and skips empty slots. The other Total properties use the same
                // pattern.
                long total = 0;
                for (var i = 0; i < UserMonsterList.Count; i++)
                    if (UserMonsterList[i] != null)
                        total += UserMonsterList[i].HP;
                return total;
            }
        }

        public long TotalATK
        {
            get
            {
                long total = 0;
                for (var i = 0; i < UserMonsterList.Count; i++)
                    if (UserMonsterList[i] != null)
                        total += UserMonsterList[i].ATK;
                return total;
            }
        }

        public long TotalDEF
        {
            get
            {
                long total = 0;
                for (var i = 0; i < UserMonsterList.Count; i++)
                    if (UserMonsterList[i] != null)
                        total += UserMonsterList[i].DEF;
                return total;
            }
        }

        public long TotalSpeed
        {
            get
            {
                long total = 0;
                for (var i = 0; i < UserMonsterList.Count; i++)
                    if (UserMonsterList[i] != null)
                        total += UserMonsterList[i].SPEED;
                return total;
            }
        }

        public long TotalDame
        {
            get
            {
                // Example: HP 1000, ATK 300, DEF 200 and SPEED 100 total 1600.
                return TotalHP + TotalATK + TotalDEF + TotalSpeed;
            }
        }

        public bool isLimitDameArena
        {
            // True only when the current season's limit is below TotalDame, because otherwise the
            // rate is exactly 1.0.
            get { return LimitDameArena < 1.0f; }
        }

        public float LimitDameArena
        {
            get
            {
                var arenaSV = SF.Get<ArenaService>();
                var season = arenaSV.GetCurrentSeason(true);
                // The rate is limit divided by total, rounded to 5 decimals. For example, a limit
                // of 1200 against a total of 1600 gives 0.75. With no current season, or with the
                // team within the limit, the rate is 1.0.
                if (season != null && season.TotalDamageLimit < TotalDame)
                {
                    var rate = (double) season.TotalDamageLimit / TotalDame;
                    return (float) System.Math.Round(rate, 5);
                }

                return 1.0f;
            }
        }

        public long TotalHPArena
        {
            get
            {
                long total = 0;
                // The rate is read once before the loop. Each scaled stat is cut to a whole number
                // before it is added, so HP 333 × 0.75 = 249.75 adds 249. Arena totals can
                // therefore fall slightly below rate × TotalHP.
                var rate = LimitDameArena;
                for (var i = 0; i < UserMonsterList.Count; i++)
                    if (UserMonsterList[i] != null)
                        total += (long) (UserMonsterList[i].HP * rate);
                return total;
            }
        }

        public long TotalATKArena
        {
            get
            {
                long total = 0;
                var rate = LimitDameArena;
                for (var i = 0; i < UserMonsterList.Count; i++)
                    if (UserMonsterList[i] != null)
                        total += (long) (UserMonsterList[i].ATK * rate);
                return total;
            }
        }

        public long TotalDEFArena
        {
            get
            {
                long total = 0;
                var rate = LimitDameArena;
                for (var i = 0; i < UserMonsterList.Count; i++)
                    if (UserMonsterList[i] != null)
                        total += (long) (UserMonsterList[i].DEF * rate);
                return total;
            }
        }

        public long TotalSpeedArena
        {
            get
            {
                long total = 0;
                var rate = LimitDameArena;
                for (var i = 0; i < UserMonsterList.Count; i++)
                    if (UserMonsterList[i] != null)
                        total += (long) (UserMonsterList[i].SPEED * rate);
                return total;
            }
        }

        public long TotalDameArena
        {
            get
            {
                // Sums the four scaled totals, so it can differ from TotalDame × LimitDameArena
                // because of the per-monster truncation.
                return TotalHPArena + TotalATKArena + TotalDEFArena + TotalSpeedArena;
            }
        }

        public void ResetRef()
        {
        }

        /// <summary>
        /// teamName dùng để lưu trữ trong playerpref
        /// </summary>
        /// <value>The name of the team.</value>
        public string TeamName
        {
            // Fills GameDefine.CURRENT_TEAM with this team's Id.
            get { return string.Format(GameDefine.CURRENT_TEAM, GetId()); }
        }
    }
}
