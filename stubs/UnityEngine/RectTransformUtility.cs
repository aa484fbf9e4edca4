// Stand-in for the Unity engine (UnityEngine.RectTransformUtility): screen point <-> RectTransform local point math.
// With no camera (overlay canvas) a screen point is a world point on the canvas plane.
namespace UnityEngine
{
    /// <summary>
    /// With a camera, intersects the camera ray with the rect's plane; with none, takes the screen
    /// point at the rect's depth, and containment tests the resulting local point against rect.
    /// </summary>
    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            if (rect == null) return false;
            if (cam == null) { worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z); return true; }
            Ray ray = cam.ScreenPointToRay(screenPoint);
            Vector3 n = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(ray.direction, n);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            float d = Vector3.Dot(rect.position - ray.origin, n) / denom;
            worldPoint = ray.GetPoint(d);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) { return RectangleContainsScreenPoint(rect, screenPoint, null); }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 p;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out p) && rect.rect.Contains(p);
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }

    }
}
