/*
 * Wraps one UserMission as a data-bound list item for the mission screen. The constructor stores
 * the mission and its MissionViewModel, then calls CheckMissionStatus to set the button state,
 * flags and reward label. It then calls CheckTimeProgress, which builds the remaining-time and
 * progress texts through TimeRemain and OnCheckMissionMultiTime. Clicks are routed by sub type: a
 * MAIN mission either claims its reward or asks the view model to show its sub missions, while any
 * other mission switches the scene to the detail state. After a successful reward claim,
 * RefreshScene makes the view model rebuild whichever page is showing.
 */
using UnityEngine;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using System;
using System.Linq;

namespace AppData {
    public class MissionItemController : ObservableObject
    {
        [SerializeField]
        UserMission _curMission;
        [SerializeField]
        bool _isNew;
        [SerializeField]
        bool _isComplete;
        [SerializeField]
        string _idMission = string.Empty;
        [SerializeField]
        StatusButtonEnum _buttonStatus;

        [SerializeField]
        string _remainTime = string.Empty;
        [SerializeField]
        string _progressInfo = string.Empty;
        [SerializeField]
        string _detailTimeProgressInfo = string.Empty;
        [SerializeField]
        bool _isShowTopDetail;

        bool _isShowMainSubBG = false;

        [SerializeField]
        string _labelReward = string.Empty;

        public ObservableCollection<RewardItem> listRewardItem = new ObservableCollection<RewardItem>();

        /// <summary>
        /// The owning view model, read for IsShowBtnClose, IsDone, CurSelectMission, the page
        /// status and the list of shown item objects; CheckTimeProgress and RefreshScene both allow
        /// it to be null.
        /// </summary>
        public MissionViewModel mainController;

        /// <summary>
        /// Order matters here: CurMission and mainController are assigned before CheckMissionStatus
        /// and CheckTimeProgress, because both methods read them.
        /// </summary>
        public MissionItemController(UserMission userMission, MissionViewModel main){
            CurMission = userMission;
            mainController = main;
            IdMission = userMission.Id;
            CheckMissionStatus();
            if (userMission.MasterMission.SubType == SubTypeEnum.MAIN) {
                IsShowMainSubBG = true;
            } else {
                IsShowMainSubBG = false;;
            }
            CheckTimeProgress();
        }

        public UserMission CurMission {
            get { return _curMission; }
            set {
                _curMission = value;
                // Every setter raises NotifyProperty even when the value is unchanged, so bound
                // views receive an update on each assignment.
                NotifyProperty("CurMission",value);
            }
        }

        public bool IsNew {
            get { return _isNew; }
            set {
                _isNew = value;
                NotifyProperty("IsNew", value);
            }
        }

        public bool IsComplete {
            get { return _isComplete; }
            set {
                _isComplete = value;
                NotifyProperty("IsComplete", value);
            }
        }

        public string IdMission {
            get { return _idMission; }
            set {
                _idMission = value;
                NotifyProperty("IdMission", value);
            }
        }

        public StatusButtonEnum ButtonStatus {
            get { return _buttonStatus; }
            set {
                _buttonStatus = value;
                NotifyProperty("ButtonStatus", value);
            }
        }

        public string RemainTime {
            get { return _remainTime; }
            set {
                _remainTime = value;
                NotifyProperty("RemainTime", value);
            }
        }

        public string ProgressInfo {
            get { return _progressInfo; }
            set {
                _progressInfo = value;
                NotifyProperty("ProgressInfo", value);
            }
        }

        public string DetailTimeProgressInfo {
            get { return _detailTimeProgressInfo; }
            set {
                _detailTimeProgressInfo = value;
                NotifyProperty("DetailTimeProgressInfo", value);
            }
        }

        public bool IsShowTopDetail {
            get { return _isShowTopDetail; }
            set {
                _isShowTopDetail = value;
                NotifyProperty("IsShowTopDetail", value);
            }
        }

        public bool IsShowMainSubBG {
            get { return _isShowMainSubBG; }
            set {
                _isShowMainSubBG = value;
                NotifyProperty("IsShowMainSubBG", value);
            }
        }

        public string LabelReward {
            get { return _labelReward; }
            set {
                _labelReward = value;
                NotifyProperty("LabelReward", value);
            }
        }

        /// <summary>
        /// Maps StatusType to ButtonStatus, IsNew and IsComplete. IsNew and IsComplete are reset
        /// first, so a status outside the four handled cases leaves both false and ButtonStatus
        /// unchanged. For MAIN missions, IsComplete is true when any sub mission is COMPLETED. For
        /// example, a MAIN mission in VIEWED with one COMPLETED sub mission and IsShowBtnClose true
        /// gets MAIN_CLOSE and IsComplete true.
        /// </summary>
        public void CheckMissionStatus() {
            if (CurMission.MasterMission.SubType == SubTypeEnum.MAIN) {
                // MAIN missions get a reward label distinct from the one every other sub type
                // gets.
                LabelReward = "全クリア報酬:";
            } else {
                LabelReward = "報酬:";
            }
            
            IsNew = false;
            IsComplete = false;
            // NEW and VIEWED share the same button and completion rules and differ only in IsNew.
            if (CurMission.StatusType == MissionStatusTypeEnum.NEW) {
                IsNew = true;
                ButtonStatus = StatusButtonEnum.NOT_COMPLETED;
                if (CurMission != null && CurMission.MasterMission.SubType == SubTypeEnum.MAIN && mainController.IsShowBtnClose) {
                    ButtonStatus = StatusButtonEnum.MAIN_CLOSE;
                };

                if (CurMission != null && CurMission.MasterMission.SubType == SubTypeEnum.MAIN) {
                    IsComplete = CurMission.SubMissionList.Any(s => s.StatusType == MissionStatusTypeEnum.COMPLETED);
                }

            } else if (CurMission.StatusType == MissionStatusTypeEnum.VIEWED) {
                IsNew = false;
                ButtonStatus = StatusButtonEnum.NOT_COMPLETED;
                if (CurMission != null && CurMission.MasterMission.SubType == SubTypeEnum.MAIN && mainController.IsShowBtnClose) {
                    ButtonStatus = StatusButtonEnum.MAIN_CLOSE;
                };

                if (CurMission != null && CurMission.MasterMission.SubType == SubTypeEnum.MAIN) {
                    IsComplete = CurMission.SubMissionList.Any(s => s.StatusType == MissionStatusTypeEnum.COMPLETED);
                }
            } else if (CurMission.StatusType == MissionStatusTypeEnum.COMPLETED) {
                // A COMPLETED mission counts as complete whatever its sub type, and never gets a
                // close variant of the button.
                IsNew = false;
                ButtonStatus = StatusButtonEnum.COMPLETED;
                IsComplete = true;
            } else if (CurMission.StatusType == MissionStatusTypeEnum.DONE) {
                // DONE leaves IsComplete false unless the mission is MAIN and has a COMPLETED sub
                // mission; a MAIN mission gets MAIN_DONE_CLOSE while the close button is shown.
                IsNew = false;
                ButtonStatus = StatusButtonEnum.DONE;
                if (CurMission != null && CurMission.MasterMission.SubType == SubTypeEnum.MAIN && mainController.IsShowBtnClose) {
                    ButtonStatus = StatusButtonEnum.MAIN_DONE_CLOSE;
                };

                if (CurMission != null && CurMission.MasterMission.SubType == SubTypeEnum.MAIN) {
                    IsComplete = CurMission.SubMissionList.Any(s => s.StatusType == MissionStatusTypeEnum.COMPLETED);
                }
            }
        }

        /// <summary>
        /// Does nothing while mainController.IsDone is true, so RemainTime, ProgressInfo and the
        /// detail text keep their old values. A mission's detail screen builds its item with no list.
        /// </summary>
        public void CheckTimeProgress(){

            if (mainController == null || !mainController.IsDone) {
                // Only missions whose type is not NORMAL_MISSION show a countdown; NORMAL_MISSION
                // clears RemainTime instead.
                if (CurMission.MasterMission.MissionType != MissionTypeEnum.NORMAL_MISSION) {
                    TimeRemain();
                }else{
                    RemainTime = String.Empty;
                }

                OnCheckMissionMultiTime(CurMission);

                // DetailTimeProgressInfo joins whichever of the two texts are non-empty with a
                // single space, or uses the one that is set on its own. When both texts are empty,
                // IsShowTopDetail goes false and DetailTimeProgressInfo keeps its previous value.
                if (string.IsNullOrEmpty(RemainTime) && string.IsNullOrEmpty(ProgressInfo)) {
                    IsShowTopDetail = false;
                }else{
                    IsShowTopDetail = true;
                    if (string.IsNullOrEmpty(RemainTime)) {
                        DetailTimeProgressInfo = ProgressInfo;
                    }else if (string.IsNullOrEmpty(ProgressInfo)) {
                        DetailTimeProgressInfo = RemainTime;
                    } else {
                        DetailTimeProgressInfo = RemainTime + " " + ProgressInfo;
                    }
                }
            }
        }

        /// <summary>
        /// Shows only the largest positive unit after the REMAIN_TIME_2 prefix: days if above zero,
        /// otherwise hours, otherwise minutes, each followed by its stamp. For example, 0 days, 5
        /// hours and 30 minutes gives the prefix, then "5", then STAMP_HOUR, and the minutes are
        /// dropped.
        /// </summary>
        public void TimeRemain(){
            int days = CurMission.MasterMission.RemainDays;
            int hours = CurMission.MasterMission.RemainHours;
            int minutes = CurMission.MasterMission.RemainMinutes;
            RemainTime = GameDefine.REMAIN_TIME_2;
            if (days > 0) {
                RemainTime += days.ToString() + GameDefine.STAMP_DAY;
            } else
            if (hours > 0) {
                RemainTime += hours.ToString() + GameDefine.STAMP_HOUR;
            } else
            if (minutes > 0) {
                RemainTime += minutes.ToString() + GameDefine.STAMP_MINUTES;
            }

            // When no unit is positive nothing was appended, so the bare prefix is cleared;
            // CheckTimeProgress relies on this empty value to hide the time text.
            if (RemainTime.Equals(GameDefine.REMAIN_TIME_2)) {
                RemainTime = string.Empty;
            }
        }

        /// <summary>
        /// For a MAIN mission that is COMPLETED, this claims the reward and returns. For any other
        /// MAIN mission, it looks in curListGameObj for the object whose bound item has this
        /// mission's id and stores that object as curObj; if none matches, curObj keeps its old
        /// value. It then selects the mission and opens its sub missions.
        /// </summary>
        public void OnThisMissionClick(){
            if (CurMission != null && CurMission.MasterMission.SubType == SubTypeEnum.MAIN) {
                if (CurMission.StatusType == MissionStatusTypeEnum.COMPLETED) {
                    OnCheckDoneMission();
                    return;
                }
                foreach (GameObject go in mainController.curListGameObj) {
                    BindingContext bc = go.GetComponent<BindingContext>();
                    if (bc != null) {
                        MissionItemController item = bc.DataInstance as MissionItemController;
                        if(item != null)
                            if (item.IdMission == CurMission.Id) {
                                mainController.curObj = go;
                                break;
                            }
                    }
                }

                mainController.CurSelectMission =  CurMission;
                mainController.OnShowSubMission(CurMission);
            }else if (CurMission.MasterMission.SubType == SubTypeEnum.SUB) {
                // SUB missions also pass along the mission last stored as CurSelectMission, which
                // a MAIN click sets just above.
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MISSION_DETAIL, CurMission, mainController.CurSelectMission);
                
            }else{
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MISSION_DETAIL, CurMission);
            }
        }

        /// <summary>
        /// Claims the reward through MissionService with the flag set to true. On success, it plays
        /// the diamond and gold effects only if the mission's rewards include them, then rebuilds
        /// the current page. On failure, it shows the detail dialog and leaves this item's state as
        /// it was.
        /// </summary>
        public void OnCheckDoneMission() {
            BusinessResult result = SF.Get<MissionService>().ReceiveReward(CurMission.Id, true);
            if (result.result  == BusinessResult.SUCCESS) {
                if(SF.Get<Gamerewardservice>().isHaveDiamond(CurMission))
                    mainController.controlEffect.Enabled(0);
                if(SF.Get<Gamerewardservice>().isHaveGold(CurMission))
                    mainController.goldEffect.Enabled(0);
                RefreshScene();
            } else {
                SceneManager.Instance.ShowMessageDialog(GameDefine.MISSION_DETAIL_DIALOGTITLE, GameDefine.MISSION_DETAIL_CONTENT);
            }
        }

        /// <summary>
        /// Each branch sets CurPageStatus to None before calling that same page's click handler, so
        /// the page is reloaded starting from the None state. With no view model, or a status of
        /// None, nothing happens.
        /// </summary>
        public void RefreshScene(params object[] args) {
            if (mainController != null) {
                if (mainController.CurPageStatus == MissionViewModel.MissionPageStatus.PageMain) {
                    mainController.CurPageStatus = MissionViewModel.MissionPageStatus.None;
                    mainController.OnPage_ONE_Click();

                } else if(mainController.CurPageStatus == MissionViewModel.MissionPageStatus.PageSub) {
                    mainController.CurPageStatus = MissionViewModel.MissionPageStatus.None;
                    mainController.OnPage_TWO_Click();

                }else if (mainController.CurPageStatus == MissionViewModel.MissionPageStatus.PageGuild) {
                    mainController.CurPageStatus = MissionViewModel.MissionPageStatus.None;
                    mainController.OnPageGuildClick();

                }
            }
        }


        /// <summary>
        /// Sets ProgressInfo as "current/target". For the listed count-based conditions, the target
        /// is ConditionTime and the current count is normally the mission's Progress. For
        /// MONSTER_OVERLIMIT_N, RENTAL_N and BE_RENTAL_N missions that are not replayable and not
        /// daily or weekly, the current count comes from the account's achievement totals instead.
        /// For example, TotalRetal 4 with ConditionTime 10 shows "4/10". Any other MAIN mission
        /// counts finished sub missions, and everything else clears the text.
        /// </summary>
        public void OnCheckMissionMultiTime(UserMission _userMission) {
            UserAchievementWrapper userAchievementWrapper = SF.Get<AchievementService>().FindOne();
            if (_userMission.MasterMission.ConditionType == MissionConditionTypeEnum.QUEST_CLEAR_N || 
                CurMission.MasterMission.ConditionType == MissionConditionTypeEnum.ARENA_WIN_CONTINUES ||
                CurMission.MasterMission.ConditionType == MissionConditionTypeEnum.ARENA_POINT ||
                _userMission.MasterMission.ConditionType == MissionConditionTypeEnum.PLAY_PVP_N ||
                _userMission.MasterMission.ConditionType == MissionConditionTypeEnum.PLAY_MULTI_N ||
                _userMission.MasterMission.ConditionType == MissionConditionTypeEnum.STRENGTHEN_N ||
                _userMission.MasterMission.ConditionType == MissionConditionTypeEnum.EVOLUTION_N ||
                _userMission.MasterMission.ConditionType == MissionConditionTypeEnum.FUSION_N ||
                _userMission.MasterMission.ConditionType == MissionConditionTypeEnum.REBIRTH_N ||
                _userMission.MasterMission.ConditionType == MissionConditionTypeEnum.RENTAL_N ||
                _userMission.MasterMission.ConditionType == MissionConditionTypeEnum.BE_RENTAL_N ||
                _userMission.MasterMission.ConditionType == MissionConditionTypeEnum.MONSTER_OVERLIMIT_N||
                _userMission.MasterMission.ConditionType == MissionConditionTypeEnum.PLAY_GACHA_N||
                _userMission.MasterMission.ConditionType == MissionConditionTypeEnum.PLAY_SPECIAL_GACHA_N||
                _userMission.MasterMission.ConditionType == MissionConditionTypeEnum.PLAY_ONE_TIME_GACHA_N ||
                _userMission.MasterMission.ConditionType == MissionConditionTypeEnum.PLAY_CAMPAIGN_GACHA_N ||
                _userMission.MasterMission.ConditionType == MissionConditionTypeEnum.MONPASS_N
                )
            {
                if(_userMission.MasterMission.ConditionType == MissionConditionTypeEnum.MONSTER_OVERLIMIT_N && 
                   !_userMission.MasterMission.IsReplay && 
                   _userMission.MasterMission.MissionType != MissionTypeEnum.DAILY_MISSION &&
                   _userMission.MasterMission.MissionType != MissionTypeEnum.WEEKLY_MISSION

                )
                    ProgressInfo = string.Format("{0}/{1}", userAchievementWrapper.TotalMonsterLimitOver, CurMission.MasterMission.ConditionTime);
                else if(_userMission.MasterMission.ConditionType == MissionConditionTypeEnum.RENTAL_N && 
                        !_userMission.MasterMission.IsReplay && 
                        _userMission.MasterMission.MissionType != MissionTypeEnum.DAILY_MISSION &&
                        _userMission.MasterMission.MissionType != MissionTypeEnum.WEEKLY_MISSION)
                    ProgressInfo = string.Format("{0}/{1}", userAchievementWrapper.TotalRetal, CurMission.MasterMission.ConditionTime);
                else if(_userMission.MasterMission.ConditionType == MissionConditionTypeEnum.BE_RENTAL_N && 
                        !_userMission.MasterMission.IsReplay && 
                        _userMission.MasterMission.MissionType != MissionTypeEnum.DAILY_MISSION &&
                        _userMission.MasterMission.MissionType != MissionTypeEnum.WEEKLY_MISSION)
                    ProgressInfo = string.Format("{0}/{1}", userAchievementWrapper.TotalBeRetal, CurMission.MasterMission.ConditionTime);
                else
                    ProgressInfo = string.Format("{0}/{1}", CurMission.Progress, CurMission.MasterMission.ConditionTime);    
            }else if (_userMission.MasterMission != null && _userMission.MasterMission.SubType == SubTypeEnum.MAIN) {
                List<UserMission> listDone = new List<UserMission>();
                List<UserMission> listSub = _userMission.SubMissionList;

                // COMPLETED and DONE both count as finished. For example, 5 sub missions with 2
                // COMPLETED and 1 DONE show "3/5".
                for (int i = 0; i < listSub.Count; i++) {
                     if ((listSub[i]).StatusType == MissionStatusTypeEnum.COMPLETED || (listSub[i]).StatusType == MissionStatusTypeEnum.DONE) {
                        listDone.Add(listSub[i]);
                    }
                }
                ProgressInfo = string.Format("{0}/{1}", listDone.Count, listSub.Count);
            }else{
                ProgressInfo = string.Empty;
            }
        }

        /// <summary>
        /// Button states chosen by CheckMissionStatus; the MAIN_ values are set only for MAIN
        /// missions while the view model's IsShowBtnClose is true.
        /// </summary>
        public enum StatusButtonEnum {
            NOT_COMPLETED = 0,
            COMPLETED,
            DONE,
            MAIN_CLOSE,
            MAIN_DONE_CLOSE
        }
    }
}
