// Stand-in for the Unity engine (UnityEngine.Camera): keeps its settings and converts between world, viewport and screen
// points with plain projection math (orthographic or perspective) from its Transform; it renders nothing.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                return (Camera)EngineLoop.FindLive(typeof(Camera), false).FirstOrDefault(c => ((Camera)c).enabled && ((Camera)c).CompareTag("MainCamera"));
            }
        }
        /// <summary>
        /// Always the main camera here. In Unity this is the camera that is rendering at the
        /// moment, which is null outside rendering.
        /// </summary>
        public static Camera current { get { return main; } }
        public static Camera[] allCameras { get { return EngineLoop.FindLive(typeof(Camera), false).Cast<Camera>().Where(c => c.enabled).ToArray(); } }
        public static int allCamerasCount { get { return allCameras.Length; } }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public bool useOcclusionCulling { get; set; } = true;
        public bool allowHDR { get; set; }
        public bool allowMSAA { get; set; } = true;
        public DepthTextureMode depthTextureMode { get; set; }
        public int targetDisplay { get; set; }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : (int)(Screen.width * rect.width); } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : (int)(Screen.height * rect.height); } }
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }
        float m_Aspect = -1f;
        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : (pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight); }
            set { m_Aspect = value; }
        }
        public void ResetAspect() { m_Aspect = -1f; }

        /// <summary>
        /// Empty body, so nothing is drawn. Unity renders the camera's view into its target.
        /// </summary>
        public void Render() { }
        public void RenderDontRestore() { }
        public void ResetProjectionMatrix() { }

        Vector3 ToLocal(Vector3 world)
        {
            Transform t = transform;
            return Quaternion.Inverse(t.rotation) * (world - t.position);
        }

        Vector3 FromLocal(Vector3 local)
        {
            Transform t = transform;
            return t.position + t.rotation * local;
        }

        float HalfHeightAt(float z) { return orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = ToLocal(position);
            float hh = HalfHeightAt(l.z);
            if (hh == 0f) return new Vector3(0.5f, 0.5f, l.z);
            float hw = hh * aspect;
            return new Vector3(l.x / (2f * hw) + 0.5f, l.y / (2f * hh) + 0.5f, l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeightAt(position.z), hw = hh * aspect;
            return FromLocal(new Vector3((position.x - 0.5f) * 2f * hw, (position.y - 0.5f) * 2f * hh, position.z));
        }

        public Vector3 ViewportToScreenPoint(Vector3 p) { Rect r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
        public Vector3 ScreenToViewportPoint(Vector3 p)
        {
            Rect r = pixelRect;
            return new Vector3(r.width == 0 ? 0 : (p.x - r.x) / r.width, r.height == 0 ? 0 : (p.y - r.y) / r.height, p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        public Ray ViewportPointToRay(Vector3 p)
        {
            if (orthographic)
            {
                Vector3 o = ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
                return new Ray(o, transform.forward);
            }
            // The perspective ray starts at the camera position. Unity starts it on the near
            // plane, along the same direction.
            Vector3 far = ViewportToWorldPoint(new Vector3(p.x, p.y, 1f));
            return new Ray(transform.position, far - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public struct Ray
    {
        Vector3 m_Origin, m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
        public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
        public override string ToString() { return "Origin: " + m_Origin + ", Dir: " + m_Direction; }
    }
}
