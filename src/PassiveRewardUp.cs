/*
 * Holds the fractional gold, user exp and monster exp bonus rates that RewardUp sums.
 */
using UnityEngine;

public partial class StageService
{
    public class PassiveRewardUp
    {
        public PassiveRewardUp()
        {
           
        }

        public float GoldUp { get; set; }

        public float UserExpUp { get; set; }

        public float MonsterExpUp { get; set; }
    }
}
