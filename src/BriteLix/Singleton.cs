using UnityEngine;

namespace BriteLix
{
    /// <summary>
    /// Base of the game's global managers (SceneManager, CommonLogicManager, TextureManager ...).
    /// The one instance is kept in mInstance; most subclasses expose it through their own typed
    /// Instance property, which only returns mInstance, so the managers must exist before they are
    /// used. The base Instance finds the instance in the scene, or makes one on a persistent
    /// object, when none is kept yet.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T mInstance;

        public static T Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = FindObjectOfType<T>();
                    if (mInstance == null)
                    {
                        GameObject obj = new GameObject(typeof(T).Name);
                        DontDestroyOnLoad(obj);
                        mInstance = obj.AddComponent<T>();
                    }
                }
                return mInstance;
            }
            set
            {
                mInstance = value;
            }
        }

        /// <summary>
        /// Does nothing: calling it through Instance at start-up makes sure the manager exists
        /// before the first scene needs it.
        /// </summary>
        public void Dummy()
        {
        }
    }
}
