/*
 * Extends the user mission record with guild-mission structure. Each instance looks up its
 * MasterGuildMission by its own Id and caches it once found. A MAIN mission lists its SUB missions
 * in master data. SubMissionList resolves that list to user records, FindMainMission follows the
 * link in the other direction, and the completion and arena getters combine both.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace AppData
{
    public class UserGuildMission : UserMission
    {
        public UserGuildMission()
        {
        }

        private MasterGuildMission _masterGuildMission;

        public MasterGuildMission MasterGuildMission
        {
            get
            {
                // Only a found master is cached, so a missing one is queried again on every
                // access.
                if (_masterGuildMission == null)
                {
                    _masterGuildMission = CRUDFactory.GetCRUDByModel<MasterGuildMission>().FindById(Id);
                }

                return _masterGuildMission;
            }
        }

        private List<UserGuildMission> _subMissionList;
        
        public List<UserGuildMission> SubMissionList
        {
            get
            {
                // The list is built once per instance and stays null while the master record is
                // missing. For a mission that is not MAIN it is empty.
                if (_subMissionList == null && MasterGuildMission != null)
                {
                    _subMissionList = new List<UserGuildMission>();
                    if (MasterGuildMission.SubType == SubTypeEnum.MAIN)
                    {
                        foreach (var item in MasterGuildMission.MissionSubList)
                        {
                            var subMission = CRUDFactory.GetCRUDByModel<UserGuildMission>().FindById(item.Id, true);

                            // Linked records whose own master is not SUB are skipped.
                            if (subMission != null && subMission.MasterGuildMission.SubType == SubTypeEnum.SUB) // SUB
                            {
                                _subMissionList.Add(subMission);
                            }
                        }
                    }
                }

                return _subMissionList;
            }
        }

        public UserGuildMission FindMainMission
        {
            get
            {
                if (MasterGuildMission != null && MasterGuildMission.SubType == SubTypeEnum.SUB)
                {
                    // Scans every user guild mission on each read, and the arena getters below
                    // read this property twice.
                    var allUserMissions = CRUDFactory.GetCRUDByModel<UserGuildMission>().GetListAll();
                    return allUserMissions.FirstOrDefault(s =>
                        s.MasterGuildMission != null && s.MasterGuildMission.SubType == SubTypeEnum.MAIN &&
                        s.MasterGuildMission.MissionSubList.Any(m => m.Id == Id));
                }
                
                return null;
            }
        }

        public bool IsDoneMission
        {
            get
            {
                if (MasterGuildMission.SubType == SubTypeEnum.MAIN)
                {
                    // A MAIN mission counts as done only when it and all its sub-missions are
                    // DONE. With no sub-missions All returns true, so its own status decides.
                    return StatusType == MissionStatusTypeEnum.DONE &&
                           SubMissionList.All(s => s.StatusType == MissionStatusTypeEnum.DONE);
                }
                else
                {
                    return StatusType == MissionStatusTypeEnum.DONE;
                }
            }
        }

        public bool IsEventArenaMission
        {
            get
            {
                // Because && binds tighter than ||, this reads as an arena mission that is either
                // a MAIN event mission or a SUB mission whose main mission is an event mission.
                return IsArenaMission && (MasterGuildMission.SubType == SubTypeEnum.MAIN &&
                                          MasterGuildMission.MissionType == MissionTypeEnum.EVENT_MISSION ||
                                          MasterGuildMission.SubType == SubTypeEnum.SUB && FindMainMission != null &&
                                          FindMainMission.MasterGuildMission.MissionType ==
                                          MissionTypeEnum.EVENT_MISSION);
            }
        }

        public bool IsDailyArenaMission
        {
            get
            {
                // Same shape as IsEventArenaMission, but it matches daily or weekly mission types
                // on the mission itself or on its main mission.
                return IsArenaMission && (MasterGuildMission.SubType == SubTypeEnum.MAIN &&
                                          (MasterGuildMission.MissionType == MissionTypeEnum.DAILY_MISSION ||
                                           MasterGuildMission.MissionType == MissionTypeEnum.WEEKLY_MISSION)
                                          || MasterGuildMission.SubType == SubTypeEnum.SUB && FindMainMission != null &&
                                          (FindMainMission.MasterGuildMission.MissionType ==
                                           MissionTypeEnum.DAILY_MISSION ||
                                           FindMainMission.MasterGuildMission.MissionType ==
                                           MissionTypeEnum.WEEKLY_MISSION));
            }
        }
    }
}
