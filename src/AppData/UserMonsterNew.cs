/*
 * Wraps a user monster with an isNew flag and forwards its thumbnail and favourite values. The
 * parameterless constructor leaves userMonster null, so both forwarding properties throw
 * NullReferenceException until it is set.
 */
namespace AppData
{
    public class UserMonsterNew
    {
        public UserMonsterNew()
        {

        }

        public UserMonsterNew(UserMonster userMonster, bool isNew)
        {
            this.userMonster = userMonster;
            this.isNew = isNew;
        }

        public UserMonster userMonster;
        public bool isNew;
        public string ThumbnailImageId
        {
            get
            {
                return userMonster.ThumbnailImageId;
            }
        }

        public void ResetRef()
        {
        }

        public bool IsFavourite
        {
            get
            {
                return userMonster.IsFavourite;
            }
        }
    }
}
