/*
 * Pairs a user mission with a diamond flag and exposes the mission's status through read-only
 * properties that forward to it on every read.
 */
using UnityEngine;

namespace UI
{
    public class PushMissionCache
    {
        public PushMissionCache(AppData.UserMission pushMission, bool isHaveDiamond)
        {
            this.PushMission = pushMission;
            this.IsHaveDiamond = isHaveDiamond;
        }

        public AppData.UserMission PushMission { get; set; }

        public bool IsHaveDiamond { get; set; }

        /// <summary>
        /// These getters read PushMission on each call, so they follow later changes to the mission
        /// and throw if PushMission is null.
        /// </summary>
        public bool IsCompleted
        {
            get
            {
                return PushMission.IsCompleted;
            }
        }

        public bool IsInprogress
        {
            get
            {
                return PushMission.IsNotCompleteStatus;
            }
        }

        public bool IsNotUnlock
        {
            get
            {
                return PushMission.IsActived;
            }
        }
    }
}
