/*
 * Tracks a stamp-style login bonus: a day counter, the Time of the last reward and a FirstTime.
 * FirstTime is set to the current timestamp on construction, and parsing replaces it. EndFirstDay
 * and IsAlreadyGetRewardToday treat timestamps as milliseconds since 1970 and shift them forward
 * by RESET_TIME hours. Because of this shift, day boundaries fall nine hours earlier than UTC
 * midnight.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using System;

namespace AppData
{
    public class UserLoginBonusStamp : BaseModel, JsonSerializer, UserModel
    {
		public int Day{ get; internal set;}
        public long Time { get; internal set;}
        public long FirstTime { get; internal set;}

        static int RESET_TIME = 9;

        public UserLoginBonusStamp()
        {
            // ParseObject overwrites this value, and a record without first_time ends up with 0.
            FirstTime = TimeHelper.CurrentTimeStamp();
        }

        public long EndFirstDay()
        {
            // today is the number of milliseconds already elapsed in the shifted day. For
            // FirstTime 0: (0 + 32400000) % 86400000 = 32400000, so the result is 86400000 −
            // 32400000 − 1 = 53999999. That is the last millisecond before the shifted day rolls
            // over.
            long today = (FirstTime + RESET_TIME * 3600 * 1000) % 86400000;
            return FirstTime + (86400000 - today - 1);
        }

        public bool IsAlreadyGetRewardToday(MasterLoginBonusStamp mLoginBonusStamp)
        {
            long CurrentTimeStamp = TimeHelper.CurrentTimeStamp();

            // Both timestamps are shifted by the same hours and compared only by short date
            // string, so the times of day do not matter. Example: Time at 14:59 UTC and now at
            // 15:01 UTC become 23:59 and 00:01 of the next shifted day, which gives false.
            DateTime TimeBonus = new DateTime(1970, 1, 1, 0, 0, 0).AddMilliseconds(Convert.ToDouble(Time)).AddHours(RESET_TIME);
            DateTime TimeCurrent = new DateTime(1970, 1, 1, 0, 0, 0).AddMilliseconds(Convert.ToDouble(CurrentTimeStamp)).AddHours(RESET_TIME);

            if (TimeBonus.ToShortDateString().Equals(TimeCurrent.ToShortDateString()))
            {
                return true;
            }
            return false;
        }

        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            return Json.Serialize (ToDict ());
        }
		public void setID(string Id){
			this.Id=Id;
		}

        public Dictionary<string, object> ToDict()
        {
			var dict = GetDefaultDict ();
			dict.Add ("id", Id);
			dict.Add ("day", Day);
			dict.Add ("time", Time);
            dict.Add ("first_time", FirstTime);

			return dict;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
			ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;

            if (dict != null)
            {
                ParseObject(dict);
            }
        }



        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                ParseDefaultData(data);
                Id = JsonParser.GetString(data, "id", string.Empty);
				Day = JsonParser.GetInt(data, "day", 0);
				Time = JsonParser.GetLong(data, "time", 0);
                // A missing key yields 0, which replaces the constructor's current timestamp.
                FirstTime = JsonParser.GetLong(data, "first_time", 0);
            }
        }
		

		public void ResetRef(){
			
		}

    }
}
