/*
 * Declares two serializable data holders edited in the Unity inspector. One links a status type to
 * its key frame, skill flag, attach prefabs, icon and removal prefabs. The other names a team,
 * marks whether it is the enemy side, and holds its root and text-display prefab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;
using PerformSkillSet = System.Collections.Generic.HashSet<Performance.PerformSkill>;
using StateForgeCandidates = System.Collections.Generic.HashSet<int>;
using StateForgePlan = System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<long, int>>;

namespace Battle
{
    [Serializable]
    public class BadStatePrefab
    {
        public string name;
        public StatusTypeEnum stateEnum;
        public int keyFrame;
        public bool isSkill;
        public List<AttachPrefab> prefabs;
        public GameObject icon;
        public List<AttachPrefab> prefabRemoves;
    }

    [Serializable]
    public class AnimTeam
    {
        public string name;
        public bool isEnemy;
        public Transform root;
        public AttachPrefab goShowText;
    }

}
