/*
 * Holds one party member's display data: the constructor copies id, nickname, icon id, Shougo and
 * friend monster from a user info record and pairs them with a separately supplied reward.
 */
#define LOGGER

using AppData;
using static CommonObj;
using UnityEngine;

namespace MultiData
{
    public class PartyMember
    {
        /// <summary>
        /// Reward comes from the caller rather than from the player record, so one record can be
        /// shown with different rewards.
        /// </summary>
        public PartyMember(AppData.UserInfoCommon player, CommonObj.Reward reward)
        {
            Id = player.Id;
            Name = player.Nickname;
            Icon = player.IconId;
            Reward = reward;
            // UserMonster takes the player's FriendMonster, and every property keeps a public
            // setter for later changes.
            UserMonster = player.FriendMonster;
            Shougo = player.Shougo;
        }

        public string Name { get; set; }
        public string Id { get; set; }
        public string Icon { get; set; }
        public string Shougo { get; set; }
        public CommonObj.Reward Reward { get; set; }
        public AppData.UserMonster UserMonster { get; set; }
    }
}
