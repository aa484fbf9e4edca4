namespace AppData
{
    /// <summary>
    /// Wraps a player skill jewel with a flag for whether it is shown as new (first of its kind).
    /// </summary>
    public class UserSkillJewelNew
    {
        public UserSkillJewelNew()
        {

        }

        public UserSkillJewelNew(UserSkillJewel userSkillJewel, bool isNew)
        {
            this.userSkillJewel = userSkillJewel;
            this.isNew = isNew;
        }

        public UserSkillJewel userSkillJewel;
        public bool isNew;
    }
}
