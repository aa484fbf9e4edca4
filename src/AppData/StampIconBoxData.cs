/*
 * Wraps one UserStamp for display in the stamp box list. It caches the stamp's id and works out
 * its display values from the stamp each time they are read. IsInCurrentStamp and CurrrentPosition
 * report whether the stamp is placed in a slot, and which one. ExpireTime turns the whole minutes
 * left until the master stamp's EndDate into text in a single unit: days, hours or minutes.
 */
using AppData;
namespace AppData
{
    public class StampIconBoxData
    {
        public UserStamp UserStamp;
        public string Id = string.Empty;
        /// <summary>
        /// The id is read once here, and the edit scene compares selections by this cached value.
        /// </summary>
        public StampIconBoxData(UserStamp userStamp)
        {
            Id = userStamp.GetId();
            UserStamp = userStamp;
        }
        public bool IsInCurrentStamp
        {
            get
            {
                return UserStamp.IsUsing;
            }
        }
        public string CurrrentPosition
        {
            get
            {
                string positionString = string.Empty;
                if (UserStamp.IsUsing)
                {
                    // StampPosition counts from zero. Positions 1 to 4 are main slots, and later
                    // positions are sub slots numbered again from 1, so StampPosition 5 gives
                    // position 6 and the label STAMP_SUB followed by 2.
                    int position = UserStamp.StampPosition + 1;
                    if (position < 5)
                    {
                        positionString = GameDefine.STAMP_MAIN + position.ToString();
                    }
                    else
                    {
                        positionString = GameDefine.STAMP_SUB + (position - 4).ToString();
                    }
                }
                return positionString;
            }
        }

        public bool IsExpireTime
        {
            get
            {
                // True only when the master stamp's EndDate is after its StartDate; the current
                // time plays no part here.
                return (UserStamp.MasterStamp.EndDate > UserStamp.MasterStamp.StartDate);
            }
        }
        public string ExpireTime
        {
            get
            {
                string expriteTime = string.Empty;
                int expriteMinutes = TimeHelper.RemainFullMinutesRental(UserStamp.MasterStamp.EndDate);
                int day = expriteMinutes / 1440;
                // Worked cases: 3000 minutes gives day 2 and a day text; 90 minutes gives day 0
                // and, being over 60, 1 hour; exactly 60 minutes stays in the minutes branch and
                // shows 60.
                if (expriteMinutes == 0 && IsExpireTime)
                {
                    expriteTime = string.Format(GameDefine.STAMP_EDIT_TIME, 0, GameDefine.STAMP_MINUTES);
                }
                else if (day > 0)
                {
                    expriteTime = string.Format(GameDefine.STAMP_EDIT_TIME, day, GameDefine.STAMP_DAY);
                }
                else
                {
                    if (expriteMinutes > 60)
                    {
                        expriteTime = string.Format(GameDefine.STAMP_EDIT_TIME, expriteMinutes / 60, GameDefine.STAMP_HOUR);
                    }
                    else
                    {
                        expriteTime = string.Format(GameDefine.STAMP_EDIT_TIME, expriteMinutes, GameDefine.STAMP_MINUTES);
                    }
                }
                return expriteTime;
            }
        }
    }
}
