/*
 * Holds one scene entry: its context object, its ContextEnum key, a position and an optional
 * local-state string, and builds the prefab path for the key.
 */
using UnityEngine;

namespace BriteLix
{
    public class SceneState
    {
        public SceneState ( SceneContext context, ContextEnum contextEnum, Vector3 position, string localState = "")
        {
            LocalState = localState;
            Context = context;
            ContextEnum = contextEnum;
            Position = position;
        }

        public ContextEnum ContextEnum{ private set; get; }
        public Vector3 Position { private set; get; }
        public SceneContext Context{ private set; get; }

        public string LocalState = string.Empty;

        public string FullPath()
        {
            // The prefab name comes from SceneManager.Instance, so that singleton must exist
            // before this is called; the name fills the GameDefine.PREFAB_PATH format string.
            return string.Format (GameDefine.PREFAB_PATH, SceneManager.Instance.GetPrefabName (ContextEnum));
        }
    }
}
