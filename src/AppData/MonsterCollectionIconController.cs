/*
 * Holds the display state of one monster cell in the collection list and announces each change
 * through NotifyProperty, so bound views can read it. The constructor and RefreshData both run
 * InitNewIcon. It sets the master monster and rebuilds the sort label. It then asks the collection
 * service whether the user owns this monster, builds a UserMonster for the detail view, and from
 * the stored collection record decides IsExistInCollection, IsBlack and SortPriority.
 * MonsterCollectionController reads these values to pick the cell's fade and overlay.
 */
using UnityEngine;
using Foundation.Databinding.Model;

namespace AppData
{
    public class MonsterCollectionIconController : ObservableObject
    {
        /// <summary>
        /// Set again on every InitNewIcon: 0 when the monster is not in the collection, 1 when it
        /// is.
        /// </summary>
        public int SortPriority;
        [SerializeField]
        private MasterMonster _masterMonster;
        [SerializeField]
        private UserMonster _userMonster;
        [SerializeField]
        private bool _isExistInCollection;
        [SerializeField]
        private bool _isBlack;
        [SerializeField] private bool _isShowText;
        
        /// <summary>
        /// Field initializers run before the constructor body, so both services exist by the time
        /// the constructor calls InitNewIcon.
        /// </summary>
        UserMonsterCollectionService monsterCollectionService = SF.Get<UserMonsterCollectionService>();
        MonsterService monsterService = SF.Get<MonsterService>();

        [SerializeField] private string _sortText = string.Empty;
    
        public MonsterCollectionIconController( MasterMonster masterMonster)
        {
            InitNewIcon(masterMonster);
        }

        public MasterMonster MasterMonster
        {
            get
            {
                return this._masterMonster;
            }
            set
            {
                this._masterMonster = value;
                this.NotifyProperty("MasterMonster", value);
                // ThumbnailImage is derived from the master monster, so it is announced here as
                // well; it has no setter of its own.
                this.NotifyProperty("ThumbnailImage", ThumbnailImage);
            }
        }

        public void RefreshData(MasterMonster masterMonster)
        {
            InitNewIcon(masterMonster);
        }
        public void InitNewIcon(MasterMonster masterMonster)
        {
            // The order matters. MasterMonster must be set before the SortText notification,
            // because that notification reads the getter, which rebuilds the cleared label from
            // the new CollectionNo. masterMonster must not be null, since its Id is read below.
            MasterMonster = masterMonster;
            _sortText = string.Empty;
            this.NotifyProperty("SortText", SortText);
            bool isExist = monsterCollectionService.IsUserMonsterExistCollection(masterMonster.Id);
            SortPriority = 0;
            // Built for every monster, owned or not.
            userMonster = monsterService.NewMonsterToShowDetail(masterMonster.Id);
            if (!isExist)
            {
                // A monster that is not in the collection never gets the dark overlay.
                IsExistInCollection = false;
                IsBlack = false;
            }
            else
            {
                var crud =  CRUDFactory.GetCRUDByModel<UserMonsterCollection>();
                SortPriority = 1;
                var item = crud.FindById(masterMonster.Id);
                // Only a record whose State is 1 is shown without the overlay. Any other State
                // sets IsBlack.
                if (item.State != 1)
                {
                    IsBlack = true;
                }
                else
                {
                    IsBlack = false;
                }
                IsExistInCollection = true;
            }
        }
        
        public UserMonster userMonster
        {
            get
            {
                return this._userMonster;
            }
            set
            {
                this._userMonster = value;
                this.NotifyProperty("userMonster", value);
            }
        }
        public bool IsExistInCollection
        {
            get
            {
                return this._isExistInCollection;
            }
            set
            {
                this._isExistInCollection = value;
                this.NotifyProperty("IsExistInCollection", value);
            }
        }

        public bool IsBlack
        {
            get
            {
                return this._isBlack;
            }
            set
            {
                this._isBlack = value;
                this.NotifyProperty("IsBlack", value);
            }
        }

        [SerializeField]
        public string ThumbnailImage
        {
            get
            {
                // Returns an empty string before any master monster is assigned.
                if (MasterMonster != null) return MasterMonster.ThumbnailImageId;
                else return string.Empty;
            }
        }

        public bool IsShowText
        {
            get
            {
                return this._isShowText;
            }
            set
            {
                this._isShowText = value;
                this.NotifyProperty("IsShowText", value);
            }
        }


        public string SortText
        {
            get
            {
                // Built once per monster and cached; InitNewIcon clears it when the monster
                // changes. Example: CollectionNo 7 gives "No.007".
                if (string.IsNullOrEmpty(_sortText))
                {
                    _sortText = "No." + string.Format("{0:000}", MasterMonster.CollectionNo);

                }

                return this._sortText;
            }
            set
            {
                this._sortText = value;
                this.NotifyProperty("SortText", value);
            }
        }
    }
}
