/*
 * Holds one passive effect's asset bundle id, type, parameter, critical rank, effect value and
 * skill damage.
 */
namespace Battle
{
    public class PassiveEffect
    {
        public long AssetBundleId { get; set; }
        public PassiveEffectType EffectType { get; set; }
        public SkillEffectParam EffectParam;
        public float ParamValue;
        public int CriticalRank;
        public float EffectValue;
        public float SkillDamage { get; set; }

    }
}
