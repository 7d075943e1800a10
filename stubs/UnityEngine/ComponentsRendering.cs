// Stand-in for UnityEngine's Camera, Renderer, Material, Shader, Texture, Mesh, MeshFilter, Light, LineRenderer, Skybox and Gizmos (engine replacement; see README).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f;
        public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
        /// <summary>
        /// Read-only here and always the screen's width over height; Unity's Camera.aspect can also
        /// be set on a camera.
        /// </summary>
        public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.LiveObjects)
                {
                    if (!go.activeInHierarchy || go.tag != "MainCamera") continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        public Ray ViewportPointToRay(Vector3 p)
        {
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 local = new Vector3((p.x * 2f - 1f) * t * aspect, (p.y * 2f - 1f) * t, 1f);
            Quaternion rot = transform.rotation;
            return new Ray(transform.position + rot * (local * nearClipPlane), rot * local);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            return ViewportPointToRay(new Vector3(p.x / Mathf.Max(1, Screen.width), p.y / Mathf.Max(1, Screen.height), p.z));
        }
    }

    public class Shader : Object { }

    public class Material : Object
    {
        internal Renderer owner;
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        /// <summary>
        /// The shader argument is ignored and not kept, unlike Unity's Material, which holds its
        /// shader; every material here starts with only a white _Color.
        /// </summary>
        public Material(Shader shader) { colors["_Color"] = Color.white; }
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Color GetColor(string property) { Color c; return colors.TryGetValue(property, out c) ? c : new Color(0, 0, 0, 0); }
        public void SetColor(string property, Color c) { colors[property] = c; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Mesh : Object
    {
        public Bounds bounds;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    // Arrays held here are never changed in place: Instantiate's copy may share them.
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] m_Materials = new Material[0];

        Material Own(int i)
        {
            Material m = m_Materials[i];
            if (m == null || m.owner == this) return m;
            Material copy = new Material(m) { name = m.name + " (Instance)", owner = this };
            Material[] a = (Material[])m_Materials.Clone();
            a[i] = copy;
            m_Materials = a;
            return copy;
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                Material[] a = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
                a[0] = value;
                m_Materials = a;
            }
        }
        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }
        public Material material
        {
            get { return m_Materials.Length > 0 ? Own(0) : null; }
            set { sharedMaterial = value; }
        }
        public Material[] materials
        {
            get { for (int i = 0; i < m_Materials.Length; i++) Own(i); return sharedMaterials; }
            set { sharedMaterials = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[0];
        public void SetVertexCount(int count)
        {
            Vector3[] a = new Vector3[count];
            System.Array.Copy(positions, a, Mathf.Min(count, positions.Length));
            positions = a;
        }
        public void SetPosition(int index, Vector3 p)
        {
            Vector3[] a = (Vector3[])positions.Clone();
            a[index] = p;
            positions = a;
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class Skybox : Behaviour
    {
        public Material material;
    }

    // Editor drawing: nothing is drawn without a renderer.
    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}
