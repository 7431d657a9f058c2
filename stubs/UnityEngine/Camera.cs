// Stand-in for the Unity engine: Camera (main camera, plain projection math between world, viewport and screen), Light.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// This stub renders nothing: it keeps the camera settings and does the projection math between
    /// world, viewport and screen, where pixel sizes come from the fixed Screen size.
    /// </summary>
    public class Camera : Behaviour
    {
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] float m_Depth;
        [SerializeField] Color m_Background = new Color(0.19f, 0.3f, 0.47f, 0f);
        [NonSerialized] float m_Aspect = -1f;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.AllGameObjects())
                {
                    if (go.m_Tag != "MainCamera" || !go.activeInHierarchy) continue;
                    foreach (Component c in go.m_Components)
                    {
                        Camera cam = c as Camera;
                        if ((object)cam != null && !cam.destroyed && cam.enabled) return cam;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Gives the main camera in this stub, unlike Unity, which gives the camera now rendering
        /// and is null outside rendering.
        /// </summary>
        public static Camera current { get { return main; } }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> r = new List<Camera>();
                foreach (GameObject go in Engine.AllGameObjects())
                {
                    if (!go.activeInHierarchy) continue;
                    foreach (Component c in go.m_Components)
                        if (c is Camera && !c.destroyed && ((Camera)c).enabled) r.Add((Camera)c);
                }
                return r.ToArray();
            }
        }

        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public Color backgroundColor { get { return m_Background; } set { m_Background = value; } }

        public Rect pixelRect
        {
            get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height); }
            set { m_Rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }

        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }

        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
            set { m_Aspect = value; }
        }

        // camera space: x right, y up, z forward (distance in front of the camera)
        Vector3 ToCamera(Vector3 world)
        {
            Transform t = transform;
            return Quaternion.Inverse(t.rotation) * (world - t.position);
        }

        Vector3 FromCamera(Vector3 local)
        {
            Transform t = transform;
            return t.position + t.rotation * local;
        }

        float HalfHeightAt(float z)
        {
            return m_Orthographic ? m_OrthographicSize : z * (float)Math.Tan(m_FieldOfView * Mathf.Deg2Rad * 0.5f);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = ToCamera(position);
            float hh = HalfHeightAt(c.z);
            if (Math.Abs(hh) < 1e-12f) hh = 1e-12f;
            float hw = hh * aspect;
            return new Vector3(0.5f + c.x / hw * 0.5f, 0.5f + c.y / hh * 0.5f, c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeightAt(position.z);
            float hw = hh * aspect;
            return FromCamera(new Vector3((position.x - 0.5f) * 2f * hw, (position.y - 0.5f) * 2f * hh, position.z));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

    public sealed class Light : Behaviour
    {
        [SerializeField] LightType m_Type = LightType.Point;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] float m_Intensity = 1f;
        [SerializeField] float m_Range = 10f;
        [SerializeField] LightShadows m_Shadows;

        public LightType type { get { return m_Type; } set { m_Type = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
        public float range { get { return m_Range; } set { m_Range = value; } }
        public LightShadows shadows { get { return m_Shadows; } set { m_Shadows = value; } }
    }
}
