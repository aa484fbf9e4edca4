// Stand-in for the Unity engine (UnityEngine.UIVertex, ICanvasRaycastFilter): a UI mesh vertex and the raycast filter
// interface that UI components may implement.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;
        public Vector2 uv2;
        public Vector2 uv3;

        public static UIVertex simpleVert = new UIVertex
        {
            position = Vector3.zero, normal = Vector3.back, tangent = new Vector4(1f, 0f, 0f, -1f),
            color = new Color32(255, 255, 255, 255), uv0 = Vector2.zero, uv1 = Vector2.zero
        };
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
