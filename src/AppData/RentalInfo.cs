/*
 * Bundles a rental session id with the rental helper's monster and common user info so they travel
 * as one object; the constructor stores the three references as given, with no checks.
 */
using UnityEngine;

namespace AppData
{
    public class RentalInfo
    {
        public RentalInfo(string sessID, RentalHelperProto.UserMonster userMonster, RentalHelperProto.UserInfoCommon userInfoCommon)
        {
            SessionID = sessID;
            UserMonster = userMonster;
            UserInfoCommon = userInfoCommon;
        }

        public string SessionID { get; set; }
        public RentalHelperProto.UserMonster UserMonster { get; set; }
        public RentalHelperProto.UserInfoCommon UserInfoCommon { get; set; }
    }
}
