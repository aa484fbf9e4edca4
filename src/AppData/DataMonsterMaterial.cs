/*
 * Describes one monster required as material at a minimum over-limit level. It tracks whether the
 * player owns enough, sorts that level into a tier, and picks which owned monster would be
 * consumed. The chosen monster is cached until ResetRef clears it. Highlight state combines
 * ownership with EvolutionService's condition check.
 */
using MiniJSON;
using System.Linq;
using UnityEngine;

namespace AppData
{
    public class DataMonsterMaterial
    {

        private UserMonster _userMonsterMaterial;

        public DataMonsterMaterial()
        {

        }

        public DataMonsterMaterial(string masterId, string resource, int overLimit, int require, int userNum)
        {
            this.MasterMonsterId = masterId;
            this.Resource = resource;
            this.OverLimitLevel = overLimit;
            this.RequireQuantity = require;
            this.UserQuantity = userNum;
            this.IsOK = this.UserQuantity >= this.RequireQuantity;

            // Levels map to tiers as follows: 0 or less is NONE, 10–29 is BRONZE, 30–59 is SILVER
            // and 60–98 is GOLD. Levels 1–9 and 99 or above match no branch, so stateLimit keeps
            // default(StateOverLimit).
            if (OverLimitLevel <= 0)
            {
                this.stateLimit = UserMonster.StateOverLimit.NONE;
            }
            else if (OverLimitLevel >= 10 && OverLimitLevel < 30)
            {
                this.stateLimit = UserMonster.StateOverLimit.BRONZE;
            }
            else if (OverLimitLevel >= 30 && OverLimitLevel < 60)
            {
                this.stateLimit = UserMonster.StateOverLimit.SILVER;
            }
            else if (OverLimitLevel >= 60 && OverLimitLevel < 99)
            {
                this.stateLimit = UserMonster.StateOverLimit.GOLD;
            }

        }

        public string MasterMonsterId { get; set; }

        public string Resource { get; set; }

        public int OverLimitLevel { get; set; }

        public int RequireQuantity { get; set; }

        public int UserQuantity { get; set; }

        public bool IsOK { get; set; }


        public UserMonster.StateOverLimit stateLimit { get; set; }
        
        /// <summary>
        /// The lookup runs only while IsOK holds. It picks a deletable owned monster of this id
        /// whose over-limit level is at least the required one, preferring the lowest over-limit
        /// level and then the lowest level. A null result is not cached, so the query reruns on the
        /// next read.
        /// </summary>
        public UserMonster UserMonsterMaterial
        {
            get
            {
                if (_userMonsterMaterial == null && IsOK)
                {
                    _userMonsterMaterial = CRUDFactory.GetCRUDByModel<UserMonster>().GetListAll().Where(m => (m.MonsterId == MasterMonsterId) && (m.OverLimitLevel >= OverLimitLevel) && (m.IsDeleteAble))
                        .OrderBy(m => m.OverLimitLevel).ThenBy(m => m.Level)
                        .FirstOrDefault();
                }
                return _userMonsterMaterial;
            }
        }

        public bool isShowLimit
        {
            get
            {
                if (this.OverLimitLevel > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool isMaxLimit
        {
            get
            {
                // Only a level of exactly 99 counts as the maximum.
                if (this.OverLimitLevel == 99)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsMeetCondition
        {
            get
            {
                // Returns false once enough are owned, so EvolutionService's condition is only
                // consulted when there is a shortfall.
                if (IsOK)
                {
                    return false;
                }
                else
                {
                    return SF.Get<EvolutionService>().IsMeetCondition(MasterMonsterId, OverLimitLevel);
                }
            }
        }

        public bool IsHightLight
        {
            get
            {
                return IsOK || IsMeetCondition;
            }
        }

        public void ResetRef()
        {
            this._userMonsterMaterial = null;
        }
    }
}
