/*
 * Holds the display state of one skill jewel icon. Assigning UserSkillJewel copies the rarity as a
 * number string, the new flag, a title cut to six characters and the favorite flag into the
 * properties. Each property setter stores its value and, when `item` is set, pushes that value to
 * the matching SkillBindingItem member. IsBlack is derived from IsDisable or IsSelected, so both
 * setters re-notify it and refresh item.ShowBlack. Select and DeSelect set the selection flag
 * together with a 1-based Index, which is 0 when nothing is selected.
 */
using System;
using Foundation.Databinding.Components;
using UnityEngine;
using Foundation.Databinding.Model;

namespace AppData
{
    public class SkillJewelIconController : ObservableObject
    {
        /// <summary>
        /// While null, setters only store their values. Assigning this field does not replay the
        /// stored values onto it; only later setter calls reach it.
        /// </summary>
        public SkillBindingItem item;

        /// <summary>
        /// Runs the UserSkillJewel setter, so every derived property is filled at construction; a
        /// null argument throws when RarityType is read.
        /// </summary>
        public SkillJewelIconController(UserSkillJewel userSkillJewel)
        {
            this.UserSkillJewel = userSkillJewel;
        }

        private string _numStart = string.Empty;
        private string _skillName;

        public UserSkillJewel UserSkillJewel
        {
            get { return _userSkillJewel; }
            set
            {
                _userSkillJewel = value;
                // The enum's integer value as text, e.g. a rarity whose value is 5 becomes "5".
                NumStart = ((int) _userSkillJewel.RarityType).ToString();
                IsNew = _userSkillJewel.IsNew;
                SkillName = _userSkillJewel.Title;
                // Titles longer than six characters are cut, e.g. "ABCDEFGHI" becomes "ABCDEF"; a
                // null Title throws here.
                if (SkillName.Length > 6)
                {
                    SkillName = SkillName.Substring(0, 6);
                }
                IsFavorite = _userSkillJewel.IsFavorite;
                // Only UserSkillJewel is notified here; the SkillName, NumStart, IsNew and
                // IsFavorite setters notify nothing and reach the view only through item.
                NotifyProperty("UserSkillJewel", value);
            }
        }

        public void OnBlink()
        {
        }

        public void OnChangeViewMode(UserSkillJewelService.SkillJewelSortEnum sortType)
        {
        }

        private int _index = 0;

        public string SkillName
        {
            get { return _skillName; }
            set
            {
                _skillName = value;
                if (item != null)
                {
                    item.SkillName = _skillName;
                }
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

        /// <summary>
        /// Has no equality check, so every assignment notifies and asks item to recompute its mid
        /// status.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                NotifyProperty("Index", _index);
                if (item != null)
                {
                    item.UpdateMidStatus();
                }
            }
        }

        private bool _isSelected = false;

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // The early return on an unchanged value prevents repeated IsSelected and IsBlack
                // notifications.
                if (_isSelected == value)
                {
                    return;
                }
                _isSelected = value;
                NotifyProperty("IsSelected", value);
                // IsBlack has no backing field, so it must be re-notified by hand whenever either
                // of its inputs changes.
                NotifyProperty("IsBlack", IsBlack);
                if (item != null)
                {
                    item.ShowBlack = IsBlack;
                }
            }
        }

        private bool _isDisable = false;

        public bool IsDisable
        {
            get
            {
                return _isDisable;
            }
            set
            {
                // Unlike IsSelected, this setter has no equality guard and notifies on every
                // assignment.
                _isDisable = value;
                NotifyProperty("IsDisable", value);
                NotifyProperty("IsBlack", IsBlack);
                if (item != null)
                {
                    item.ShowBlack = IsBlack;
                }
            }
        }

        public bool IsBlack
        {
            // True when the icon is disabled, selected, or both.
            get { return IsDisable || IsSelected; }
        }

        private bool _isShowIndex = false;

        public bool IsShowIndex
        {
            get { return _isShowIndex; }
            set
            {
                if (_isShowIndex == value)
                {
                    return;
                }
                _isShowIndex = value;
                if (item != null)
                {
                    item.ShowIndex = _isShowIndex;
                }
            }
        }

        private bool _isFavorite = false;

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

        private bool _isNew = false;

        public bool IsNew
        {
            get { return _isNew; }
            set
            {
                // An unchanged value returns early, so item.ShowNew is only written on a real
                // change.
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

        /// <summary>
        /// The index argument is 0-based and Index is stored 1-based, e.g. Select(0) gives Index 1.
        /// </summary>
        public void Select(int index)
        {
            IsSelected = true;
            Index = index + 1;
        }

        /// <summary>
        /// An Index of 0 marks the icon as having no selection position.
        /// </summary>
        public void DeSelect()
        {
            IsSelected = false;
            Index = 0;
        }

        private bool _isShowName = true;

        public bool IsShowName
        {
            get { return _isShowName; }
            set
            {
                _isShowName = value;
                if (item != null)
                {
                    item.ShowName = _isShowName;
                }
            }
        }

        private bool _isShowTap;

        public bool IsShowTap
        {
            get { return _isShowTap; }
            set
            {
                _isShowTap = value;
                if (item != null)
                {
                    item.ShowTap = _isShowTap;
                }
            }
        }

        private bool _isShowRarity;

        public bool IsShowRarity
        {
            get { return _isShowRarity; }
            set
            {
                _isShowRarity = value;
                if (item != null)
                {
                    item.ShowRarity = _isShowRarity;
                }
            }
        }

        private AppData.UserSkillJewel _userSkillJewel;
        private UserSkillJewelService.SkillJewelSortEnum curSortType;
    }
}
