/*
 * Groups PassiveEffect entries under one asset bundle id; the list starts null.
 */
namespace Battle
{
    using System;
    using System.Collections.Generic;

    public class PassiveSkill
    {
        public PassiveSkill()
        {
        }

        public List<PassiveEffect> PassiveEffects { get; set; }
        public Int64 AssetBundleId { get; set; }
    }
}
