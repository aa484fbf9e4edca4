namespace AppData
{
    /// <summary>
    /// Reward item kinds. Each value is the sprite index that RewardItem shows (&lt;sprite=N&gt;), the
    /// same numbers UserMission.ListRewardItem uses; MATERIAL (-1) marks an item shown by its own image.
    /// </summary>
    public class MasterItem
    {
        public static class Types
        {
            public enum RewardType
            {
                MATERIAL = -1,
                EXP = 0,
                DIAMOND = 1,
                RARE_MEDAL = 2,
                EVRARIO_POINT = 3,
                JEWEL_1 = 4,
                JEWEL_2 = 5,
                JEWEL_3 = 6,
                WAI_WAI_TICKET = 9,
                MONSTER_4 = 13,
                MONSTER_3 = 14,
                MONSTER_5 = 15
            }
        }
    }
}
