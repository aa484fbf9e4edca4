using System;

namespace Battle
{
    /// <summary>
    /// ダメージ規模列挙型
    /// </summary>
    ///
    // ネットワークでやり取りするかたちで使う場合は、スコープ付きで定義しないように
    [Serializable]
    public enum DamageScale
    {
        /// <summary>
        /// 小さい
        /// </summary>
        Small,

        /// <summary>
        /// 通常
        /// </summary>
        Normal,

        /// <summary>
        /// 大きい
        /// </summary>
        Big,
    }
}
