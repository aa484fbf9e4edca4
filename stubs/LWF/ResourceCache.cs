// Stand-in for the LWF runtime (LWF.UnityRenderer.ResourceCache): the shared cache of loaded LWF data and textures.
// Nothing is loaded, so it only counts what it was told to unload.
namespace LWF.UnityRenderer
{
    public class ResourceCache
    {
        private static ResourceCache s_instance;

        public static ResourceCache SharedInstance()
        {
            if (s_instance == null)
            {
                s_instance = new ResourceCache();
            }
            return s_instance;
        }

        public int UnloadCount { get; private set; }

        public void UnloadAll()
        {
            UnloadCount++;
        }
    }
}
