/*
 * Serializable record pairing an Id and Name with an integer Priority.
 */
namespace Battle
{
    using System;

    [Serializable]
    public class MonsterClass
    {
        public Int64 Id;
        public string Name;
        public int Priority;
    }


}
