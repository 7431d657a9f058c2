// Stand-in for the Unity engine: Renderer, Material, Shader, Texture, Mesh (state only, nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        public Shader() { }
        internal Shader(string name) { m_Name = name; }

        /// <summary>The shader of that name (made on first use).</summary>
        public static Shader Find(string name)
        {
            // Unity's Find gives null for an unknown name. Here any name, null included, gets a
            // shader, and a destroyed cached one is replaced by a new one.
            lock (s_Shaders)
            {
                Shader s;
                if (!s_Shaders.TryGetValue(name ?? "", out s) || !IsAlive(s))
                {
                    s = new Shader(name ?? "");
                    s_Shaders[name ?? ""] = s;
                }
                return s;
            }
        }
    }

    public class Material : Object
    {
        [SerializeField] Shader m_Shader;
        [SerializeField] Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        [SerializeField] Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        [SerializeField] Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            m_Shader = shader;
            m_Name = "";
        }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            m_Name = source.name;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            renderQueue = source.renderQueue;
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
        public int renderQueue { get; set; } = 2000;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public Color GetColor(string name) { Color c; return m_Colors.TryGetValue(name, out c) ? c : Color.white; }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { float f; return m_Floats.TryGetValue(name, out f) ? f : 0f; }
        public void SetInt(string name, int value) { m_Floats[name] = value; }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public Texture GetTexture(string name) { Texture t; return m_Textures.TryGetValue(name, out t) ? t : null; }
    }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

    public class Texture : Object
    {
        [SerializeField] internal int m_Width = 4, m_Height = 4;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        [SerializeField] Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            m_Width = Math.Max(1, width);
            m_Height = Math.Max(1, height);
            m_Pixels = new Color[m_Width * m_Height];
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { this.format = format; }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        static Color[] Fill(int n, Color c)
        {
            Color[] a = new Color[n];
            for (int i = 0; i < n; i++) a[i] = c;
            return a;
        }

        /// <summary>
        /// Copies as many colours as fit, whereas Unity reports an error when the array length
        /// differs from the pixel count.
        /// </summary>
        public void SetPixels(Color[] colors) { Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length)); }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int width, int height)
        {
            m_Width = Math.Max(1, width);
            m_Height = Math.Max(1, height);
            m_Pixels = new Color[m_Width * m_Height];
            return true;
        }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        /// <summary>
        /// Stays a unit box round the origin unless set, whereas Unity recalculates bounds when
        /// triangles are assigned.
        /// </summary>
        public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [NonSerialized] bool m_Instanced;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>
        /// Built from position and lossy scale only, whereas Unity's Renderer.bounds encloses the
        /// rendered mesh in world space.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
                m_Instanced = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); m_Instanced = false; }
        }

        /// <summary>This renderer's own copy of its first material (made on first access, as Unity does).</summary>
        public Material material
        {
            get
            {
                Instance();
                return m_Materials[0];
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get { Instance(); return (Material[])m_Materials.Clone(); }
            set { sharedMaterials = value; }
        }

        void Instance()
        {
            if (m_Instanced && m_Materials.Length > 0) return;
            if (m_Materials.Length == 0) m_Materials = new[] { new Material(Shader.Find("Standard")) { name = "Default-Material" } };
            for (int i = 0; i < m_Materials.Length; i++)
            {
                Material src = m_Materials[i] ?? new Material(Shader.Find("Standard"));
                Material copy = new Material(src);
                copy.name = src.name + " (Instance)";
                m_Materials[i] = copy;
            }
            m_Instanced = true;
        }
    }

    public class MeshRenderer : Renderer { }
}
