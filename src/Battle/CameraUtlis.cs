using UnityEngine;

namespace Battle
{
    /// <summary>Shows (On) or hides (Off) a layer in a camera's culling mask.</summary>
    public static class CameraUtlis
    {
        public static void On(Camera cam, int layer)
        {
            if (cam != null)
            {
                cam.cullingMask |= 1 << layer;
            }
        }

        public static void Off(Camera cam, int layer)
        {
            if (cam != null)
            {
                cam.cullingMask &= ~(1 << layer);
            }
        }
    }
}
