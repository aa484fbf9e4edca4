/*
 * Wraps one UserMonster as the view-side state for a monster icon in a sortable grid. It copies
 * display values out of the monster and pushes flag changes to an optional MonsterBindingItem
 * view. Most setters store their value and then, when item is non-null, forward it to a matching
 * item property or ask item to refresh its bottom or middle status, so the controller works with
 * or without a view attached. OnChangeViewMode picks the bottom labels that fit the current sort,
 * and repeated OnBlink calls alternate those labels and cycle the rental, duration and rebirth
 * badges through the shared countBlink counter. Select and DeSelect drive the one-based selection
 * number and the darkened state.
 */
using Foundation.Databinding.Model;
using AppData;
using UnityEngine;
using System;

namespace AppData
{
    public class MonsterIconController : ObservableObject, ISort
    {
        /// <summary>
        /// The bound view. Every access below is null-checked, so values set while no view is
        /// attached are only stored, and nothing in this class pushes them to a view attached
        /// later.
        /// </summary>
        public MonsterBindingItem item;
        private UserMonster _userMonster;
        [SerializeField]
        private bool _isInTeam;
        [SerializeField]
        private bool _isRebirth;
        private string _monsterItemThumb = string.Empty;
        /// <summary>
        /// Selection number shown on the icon: 0 when not selected, otherwise the position passed
        /// to Select plus one.
        /// </summary>
        public int _index;
        private int _rebirthTime;
        private long _damage = 0;
        private string _className = string.Empty;
        private string _numStart = string.Empty;
        private string _level;
        /// <summary>
        /// Remaining rental time in whole minutes, as computed by OnBlink. It stays -1 until a
        /// blink runs for a rental monster.
        /// </summary>
        public int duration = -1;
        private bool isRental;
        private string _durationString = string.Empty;
        private string _inTeamEditStatus = string.Empty;
        bool isFilterByClass;

        public delegate void MonsterIconControllerChange(UserMonster userMonster);

        public MonsterIconController(UserMonster userMonster, 
            MonsterIconControllerChange onChange = null)
        {
            // Assigning through the UserMonster property rather than the field fills in all
            // derived display values. A null monster leaves the controller with no monster.
            UserMonster = userMonster;
        }

        public event AppData.MonsterIconControllerChange OnChangeMonsterIcon;

        /// <summary>
        /// Sorting delegates key and data to the wrapped monster. Both accessors dereference
        /// _userMonster, so with no monster assigned they throw a NullReferenceException.
        /// </summary>
        public string SortKey
        {
            get { return _userMonster.SortKey; }
            set { _userMonster.SortKey = value; }
        }

        public object SortData
        {
            get { return _userMonster; }
        }

        public UserMonster UserMonster
        {
            get { return _userMonster; }

            set
            {
                // A null assignment is ignored entirely, keeping the previous monster and all
                // values derived from it.
                if (value != null)
                {
                    _userMonster = value;
                    // If the monster has no class entry, _className keeps whatever it held before,
                    // which is empty for a new controller.
                    if (_userMonster != null && _userMonster.MasterMonsterClass != null)
                    {
                        _className = _userMonster.MasterMonsterClass.Description;
                    }
                    // Rarity, the new flag, the favourite flag and level are written to backing
                    // fields directly, bypassing their setters, so no item property is pushed for
                    // them here.
                    _numStart = _userMonster.Rarity.ToString();
                    _isNew = _userMonster.IsNew;
                    // RebirthTime goes through its property, so IsRebirth is set to match and the
                    // count is capped at 99.
                    RebirthTime = _userMonster.OverLimitLevel;
                    _isFavorite = _userMonster.IsFavourite;
                    _level = _userMonster.Level.ToString();
                    _monsterType = _userMonster.MasterMonster.MonsterType;
                    // Non-rental monsters have every rental badge hidden. Rental monsters start on
                    // the rental badge, and the IsShowRental setter also clears IsNew.
                    if (_userMonster.RentalStatusType == RentalStatusTypeEnum.NONE)
                    {
                        isRental = false;
                        _isShowRental = false;
                        IsShowDuration = false;
                        if (item != null)
                        {
                            item.ShowRental = false;
                        }
                    }
                    else
                    {
                        isRental = true;
                        IsShowRental = true;
                    }
                    // Restarting the blink counter makes the next OnBlink begin the cycle at the
                    // rental badge.
                    countBlink = 0;

                    // The item thumbnail is read only when the monster carries an item id;
                    // otherwise _monsterItemThumb keeps its previous value.
                    if (!string.IsNullOrEmpty(_userMonster.ItemId))
                    {
                        _monsterItemThumb = _userMonster.MasterMonsterItem.IconId;
                    }
                    NotifyProperty("UserMonster", value);
                }
            }
        }

        public void OnChangeViewMode(MonsterService.UserMonsterSortEnum sortType, bool isFilterClass = false)
        {
            // curSortType must be stored before IsShowDamageType is set below, because that setter
            // reads it to choose which stat to copy into Damage.
            curSortType = sortType;
            isFilterByClass = isFilterClass;
            // The class label always starts hidden; OnBlink later toggles it against the level or
            // damage label.
            IsShowClass = false;
            switch (sortType)
            {
                // Stat sorts show the sorted stat value instead of level and rarity. For example,
                // SPEED copies UserMonster.SPEED into Damage.
                case MonsterService.UserMonsterSortEnum.ATK:
                case MonsterService.UserMonsterSortEnum.DEF:
                case MonsterService.UserMonsterSortEnum.HP:
                case MonsterService.UserMonsterSortEnum.SPEED:
                    IsShowLevel = false;
                    IsShowRarity = false;
                    IsShowDamageType = true;
                    break;
                case MonsterService.UserMonsterSortEnum.FAVOURITE:
                case MonsterService.UserMonsterSortEnum.ATTRIBUTE:
                case MonsterService.UserMonsterSortEnum.CLASS:
                case MonsterService.UserMonsterSortEnum.LV:
                case MonsterService.UserMonsterSortEnum.RECEIVED_DATE:
                    IsShowRarity = false;
                    IsShowDamageType = false;
                    IsShowLevel = true;
                    break;
                // RARITY only forces the level label on and leaves the rarity and damage flags as
                // the previous mode set them.
                case MonsterService.UserMonsterSortEnum.RARITY:
                    IsShowLevel = true;
                    break;
                default:
                    break;
            }

            // Resetting the bottom blink animator to IDLE before refreshing keeps the view in step
            // with the newly chosen labels.
            if (item != null)
            {
                item.aniBlinkBottom.SetTrigger("IDLE");
                item.UpdateBottomStatus();
            }
        }

        /// <summary>
        /// This method and the two that follow only forward to the view and do nothing while no
        /// item is bound.
        /// </summary>
        public void OnSetFadeIn()
        {
            if (item != null)
            {
                item.OnFadeInBottom();
            }
        }

        public void OnSetFadeOut()
        {
            if (item != null)
            {
                item.OnFadeOutBottom();
            }
        }

        public void OnSetAnimIdle()
        {
            if (item != null)
            {
                item.OnSetAnimIdle();
            }
        }

        /// <summary>
        /// Position in the rental badge cycle used by OnBlink. It is reset to 0 whenever
        /// UserMonster is assigned.
        /// </summary>
        int countBlink = 0;
        /// <summary>
        /// Last sort passed to OnChangeViewMode; it holds the enum's default value until that
        /// method runs.
        /// </summary>
        MonsterService.UserMonsterSortEnum curSortType;
        /// <summary>
        /// Each call advances one blink step: it flips the label pair chosen by the current sort,
        /// recomputes the rental countdown, shows the next badge in the rental cycle, and then
        /// refreshes the view once.
        /// </summary>
        public void OnBlink()
        {
            switch (curSortType)
            {
                case MonsterService.UserMonsterSortEnum.ATK:
                case MonsterService.UserMonsterSortEnum.DEF:
                case MonsterService.UserMonsterSortEnum.HP:
                case MonsterService.UserMonsterSortEnum.SPEED:
                    // When filtering by class the labels stay fixed, so no toggling happens.
                    if (!isFilterByClass)
                    {
                        // OnChangeViewMode leaves one label of each pair on and the other off, so
                        // flipping both makes them alternate on every blink.
                        IsShowDamageType = !IsShowDamageType;
                        IsShowClass = !IsShowClass;
                    }
                    break;
                case MonsterService.UserMonsterSortEnum.FAVOURITE:
                case MonsterService.UserMonsterSortEnum.ATTRIBUTE:
                case MonsterService.UserMonsterSortEnum.CLASS:
                case MonsterService.UserMonsterSortEnum.LV:
                case MonsterService.UserMonsterSortEnum.RECEIVED_DATE:
                    if (!isFilterByClass)
                    {
                        IsShowLevel = !IsShowLevel;
                        IsShowClass = !IsShowClass;
                    }
                    break;
                case MonsterService.UserMonsterSortEnum.RARITY:
                    if (!isFilterByClass)
                    {
                        IsShowLevel = !IsShowLevel;
                        IsShowClass = !IsShowClass;
                    }
                    break;
                default:
                    break;
            }
            // rental data
            if (isRental)
            {
                // endTime is the rental or borrowed start date plus the configured expiry scaled
                // by 1000. Any other rental status leaves it at 0. The master setting is read on
                // every blink.
                long endTime = 0;
                if (UserMonster.RentalStatusType == RentalStatusTypeEnum.BE_RENTAL)
                {
                    endTime = UserMonster.BeRentalDate + CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne().RentalExpireTime * 1000;
                }
                else if (UserMonster.RentalStatusType == RentalStatusTypeEnum.RENTAL)
                {
                    endTime = UserMonster.RentalDate + CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne().RentalExpireTime * 1000;    
                }
                duration = TimeHelper.RemainFullMinutesRental(endTime);
                // Under an hour the text uses minutes; otherwise it shows whole hours by integer
                // division, so 45 gives 45 minutes and 150 gives 2 hours. Setting DurationString
                // also clears IsNew.
                if (duration < 60)
                {
                    DurationString = GameDefine.REMAIN_EXP_TEXT + duration + GameDefine.STAMP_MINUTES;
                }
                else
                {
                    DurationString = GameDefine.REMAIN_EXP_TEXT + duration / 60 + GameDefine.STAMP_HOUR;
                }

                // Without rebirth the badge cycle is 0 rental, 1 duration, then back to 0. With
                // RebirthTime above 0 it is 0 rental, 1 duration, 2 rebirth badge, then 0. Setting
                // countBlink to -1 makes the increment below land on 0.
                if (countBlink == 0)
                {
                    IsShowRental = true;
                    IsShowDuration = false;
                    if (RebirthTime > 0)
                    {
                        IsRebirth = false;
                    }
                }
                else if (countBlink == 1)
                {
                    IsShowRental = false;
                    IsShowDuration = true;
                    if (RebirthTime > 0)
                    {
                        IsRebirth = false;
                    }
                    else
                    {
                        countBlink = -1;
                    }
                }
                else if (countBlink == 2)
                {
                    IsShowRental = false;
                    IsShowDuration = false;
                    if (RebirthTime > 0)
                    {
                        IsRebirth = true;
                    }
                    countBlink = -1;
                }
                countBlink += 1;
            }

            if (item != null)
            {
                item.UpdateBottomStatus();
            }
        }

        public void Select(int index)
        {
            // Converts the zero-based position to the one-based number shown on the icon, so
            // Select(0) shows 1. Setting IsSelected also darkens the icon through IsBlack.
            IsSelected = true;
            Index = index + 1;
        }

        public void DeSelect()
        {
            IsSelected = false;
            // Index 0 means unselected.
            Index = 0;
        }


        private MonsterType _monsterType;

        /// <summary>
        /// Like ClassName, Damage, InTeamEditStatus, IsShowRarity, IsShowLevel and IsShowClass,
        /// this is a plain store that raises no notification and pushes nothing to item.
        /// </summary>
        public MonsterType MonsterType
        {
            get { return _monsterType; }
            set
            {
                _monsterType = value;
            }
        }

        public int RebirthTime
        {
            get { return _rebirthTime; }
            set
            {
                _rebirthTime = value;
                // Zero or negative counts hide the rebirth badge. Positive ones show it and are
                // stored capped at 99, so 120 is kept as 99.
                if (_rebirthTime <= 0)
                {
                    IsRebirth = false;
                }
                else
                {
                    IsRebirth = true;
                    if (_rebirthTime > 99)
                    {
                        _rebirthTime = 99;
                    }
                }
            }
        }

        public string DurationString
        {
            get { return _durationString; }
            set
            {
                _durationString = value;
                // Any duration text replaces the new badge, so a rental monster stops showing as
                // new once OnBlink runs.
                if (IsNew)
                {
                    IsNew = false;
                }
            }
        }

        public string InTeamEditStatus
        {
            get { return _inTeamEditStatus; }
            set
            {
                _inTeamEditStatus = value;
            }
        }

        public string Level
        {
            get { return _level; }
            set
            {
                _level = value;

                // Level pushes no value of its own; it asks the view to re-read its bottom status.
                if (item != null)
                {
                    item.UpdateBottomStatus();
                }
            }
        }

        public long Damage
        {
            get { return _damage; }
            set
            {
                _damage = value;
            }
        }

        private bool _isShowDamageType;
        public bool IsShowDamageType
        {
            get { return _isShowDamageType; }
            set
            {
                _isShowDamageType = value;
                // Only turning the label on copies a stat, and only for the four stat sorts. For
                // other sorts Damage keeps its last value. In the stat cases UserMonster is
                // dereferenced, so a monster must be assigned.
                if (_isShowDamageType)
                {
                    switch (curSortType)
                    {
                        case MonsterService.UserMonsterSortEnum.ATK:
                            Damage = UserMonster.ATK;
                            break;
                        case MonsterService.UserMonsterSortEnum.DEF:
                            Damage = UserMonster.DEF;
                            break;
                        case MonsterService.UserMonsterSortEnum.HP:
                            Damage = UserMonster.HP;
                            break;
                        case MonsterService.UserMonsterSortEnum.SPEED:
                            Damage = UserMonster.SPEED;
                            break;
                        default:
                            break;
                    }
                }
                if (item != null)
                {
                    item.UpdateBottomStatus();
                }
            }
        }

        private bool _isStrengthen;
        public bool IsStrengthen
        {
            get { return _isStrengthen; }
            set
            {
                _isStrengthen = value;
                if (item != null)
                {
                    item.ShowStrengthen = _isStrengthen;
                }
            }
        }

        private bool _isShowSameFamily;
        public bool IsShowSameFamily
        {
            get { return _isShowSameFamily; }
            set
            {
                _isShowSameFamily = value;
                if (item != null)
                {
                    item.ShowSameFamily = _isShowSameFamily;
                    item.ResetStatus();
                    if (value)
                    {
                        item.UpdateBlinkForSameFamily();
                    }
                }
            }
        }

        private bool _isShowRental;
        public bool IsShowRental
        {
            get { return _isShowRental; }
            set
            {
                _isShowRental = value;
                // Setting the rental badge either way clears the new flag, as setting
                // DurationString does.
                if (IsNew)
                {
                    IsNew = false;
                }
                if (item != null)
                {
                    item.ShowRental = _isShowRental;
                }
            }
        }

        private bool _isInTeamEdit;
        public bool IsInTeamEdit
        {
            get { return _isInTeamEdit; }
            set
            {
                _isInTeamEdit = value;
                if (item != null)
                {
                    item.ShowInTeamEdit = _isInTeamEdit;
                }
            }
        }
        private bool _isShowFrameSelect;
        public bool IsShowFrameSelect
        {
            get { return _isShowFrameSelect; }
            set
            {
                _isShowFrameSelect = value;
                if (item != null)
                {
                    item.ShowFrameSelect = _isShowFrameSelect;
                }
            }
        }

        private bool _isShowDuration;
        public bool IsShowDuration
        {
            get { return _isShowDuration; }
            set
            {
                _isShowDuration = value;
                if (item != null)
                {
                    item.ShowDuration = _isShowDuration;
                }
            }
        }
        
        public bool IsShowRarity
        {
            get
            { return _isShowRarity; }
            set
            {
                _isShowRarity = value;
            }
        }
        public bool IsShowLevel
        {
            get { return _isShowLevel; }
            set
            {
                _isShowLevel = value;
            }
        }

        private bool _isShowRarity;
        /// <summary>
        /// IsShowLevel starts true, so the level label is on until OnChangeViewMode chooses
        /// otherwise.
        /// </summary>
        private bool _isShowLevel = true;


        public bool IsRebirth
        {
            get { return _isRebirth; }
            set
            {
                _isRebirth = value;
                if (item != null)
                {
                    item.ShowRebirth = _isRebirth;
                }
            }
        }

        public bool IsInTeam
        {
            get { return _isInTeam; }
            set
            {
                _isInTeam = value;
                if (item != null)
                {
                    item.ShowInTeam = _isInTeam;
                }
            }
        }

        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                // Unlike most flags here, Index raises a property notification before refreshing
                // the view's middle status.
                NotifyProperty("Index", _index);
                if (item != null)
                {
                    item.UpdateMidStatus();
                }
            }
        }

        private bool _isSelected;

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                NotifyProperty("IsSelected", value);
                if (item != null)
                {
                    // The view's darkened state is recomputed from IsBlack, so it stays on while
                    // either IsSelected or IsDisable is true.
                    item.ShowBlack = IsBlack;
                }
            }
        }

        private bool _isDisable;

        public bool IsDisable
        {
            get
            {
                return _isDisable;
            }
            set
            {
                _isDisable = value;
                NotifyProperty("IsDisable", value);
                if (item != null)
                {
                    item.ShowBlack = IsBlack;
                }
            }
        }

        /// <summary>
        /// Derived only, never stored. For example, a disabled monster that is deselected stays
        /// dark.
        /// </summary>
        public bool IsBlack
        {
            get
            {
                return IsDisable || IsSelected;
            }
        }

        private bool _isShowIndex;

        public bool IsShowIndex
        {
            get
            {
                return _isShowIndex;
            }
            set
            {

                // Assigning the value it already holds returns early, so no notification or view
                // update is sent.
                if (_isShowIndex == value)
                {
                    return;
                }
                _isShowIndex = value;
                NotifyProperty("IsShowIndex", _isShowIndex);

                if (item != null)
                {
                    item.ShowIndex = _isShowIndex;
                }
            }
        }

        private bool _isNew;

        public bool IsNew
        {
            get { return _isNew; }
            set
            {
                // Same early return as IsShowIndex: an unchanged value does not touch the view.
                if (_isNew == value)
                {
                    return;
                }
                _isNew = value;
                if (item != null)
                {
                    item.ShowNew = _isNew;
                }
            }
        }

        private bool _isFavorite;

        public bool IsFavorite
        {
            get { return _isFavorite; }
            set
            {
                _isFavorite = value;
                if (item != null)
                {
                    item.ShowFavorite = _isFavorite;
                }
            }
        }

        private bool _isShowItem;

        public bool IsShowItem
        {
            get { return _isShowItem; }
            set
            {
                _isShowItem = value;
                if (item != null)
                {
                    item.ShowMonsterItem = _isShowItem;
                }
            }
        }

        private bool _isShowClass;
        public bool IsShowClass
        {
            get { return _isShowClass; }
            set
            {
                _isShowClass = value;
            }
        }

        public string MonsterItemThumb
        {
            get { return _monsterItemThumb; }
            set
            {
                _monsterItemThumb = value;
                if (item != null)
                {
                    item.MonsterItemThumb = _monsterItemThumb;
                }
            }
        }

        public string ClassName
        {
            get { return _className; }
            set
            {
                _className = value;
            }
        }

        public string NumStart
        {
            get { return _numStart; }
            set
            {
                _numStart = value;
                if (item != null)
                {
                    item.NumberStar = _numStart;
                }
            }
        }

        public bool IsRental
        {
            get { return isRental; }
            set
            {
                isRental = value;
                // Switching rental off hides whichever of the rental or duration badge is visible,
                // checking rental first. It also brings the rebirth badge back if the monster has
                // a rebirth count. Switching rental on changes nothing else until the next
                // OnBlink.
                if (!isRental)
                {
                    if (IsShowRental)
                    {
                        IsShowRental = false;
                    }
                    else if (IsShowDuration)
                    {
                        IsShowDuration = false;
                    }
                    if (RebirthTime > 0)
                    {
                        IsRebirth = true;
                    }
                }
            }
        }

        /// <summary>
        /// Write-only. The text goes straight into the view's label when both the view and that
        /// label exist, and nothing is kept here.
        /// </summary>
        public string CurrentMaterialAwake
        {
            set
            {
                if (item != null)
                {
                    if (item.CurrentMaterialAwake != null)
                    {
                        item.CurrentMaterialAwake.text = value;
                    }
                }
            }
        }
    }
}
