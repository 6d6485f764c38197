// Stand-in for Unity's renderers, materials, shaders, textures and meshes (Unity engine): they only hold what is set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        /// <summary>
        /// A name that matches no shader gives a new empty Shader in this stub, cached by name,
        /// unlike Unity, which returns null.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!found.TryGetValue(name, out Shader shader))
            {
                shader = new Shader { name = name };
                found[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        Dictionary<string, object> properties = new Dictionary<string, object>();
        internal Renderer owner;

        public Shader shader { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            CopyPropertiesFromMaterial(source);
            shader = source.shader;
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        T Get<T>(string key)
        {
            return properties.TryGetValue(key, out object value) ? (T)value : default(T);
        }

        public void SetColor(string name, Color value) { properties[name] = value; }
        public Color GetColor(string name) { return Get<Color>(name); }
        public void SetFloat(string name, float value) { properties[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetTexture(string name, Texture value) { properties[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name); }
        public void SetTextureScale(string name, Vector2 value) { properties[name + "#scale"] = value; }
        public Vector2 GetTextureScale(string name) { return properties.ContainsKey(name + "#scale") ? Get<Vector2>(name + "#scale") : Vector2.one; }
        public void SetTextureOffset(string name, Vector2 value) { properties[name + "#offset"] = value; }
        public Vector2 GetTextureOffset(string name) { return Get<Vector2>(name + "#offset"); }

        public void CopyPropertiesFromMaterial(Material source)
        {
            properties = new Dictionary<string, object>(source.properties);
        }
    }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { SetFirst(value); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set { shared = (Material[])value.Clone(); }
        }

        public Material material
        {
            get { return shared.Length > 0 ? Own(0) : null; }
            set { SetFirst(value); }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < shared.Length; i++)
                {
                    Own(i);
                }
                return (Material[])shared.Clone();
            }
            set { shared = (Material[])value.Clone(); }
        }

        void SetFirst(Material value)
        {
            if (shared.Length == 0)
            {
                shared = new Material[1];
            }
            shared[0] = value;
        }

        Material Own(int i)
        {
            if (shared[i] != null && shared[i].owner != this)
            {
                shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)", owner = this };
            }
            return shared[i];
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = { Vector3.zero, new Vector3(0, 0, 1) };

        public float startWidth { get; set; } = 1;
        public float endWidth { get; set; } = 1;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, value); }
        }

        public void SetVertexCount(int count) { positionCount = count; }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public Vector3 GetPosition(int index) { return positions[index]; }
        public void SetPositions(Vector3[] values) { positions = (Vector3[])values.Clone(); }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static float fogEndDistance { get; set; } = 300;

        internal static void HostReset()
        {
            fog = false;
            fogEndDistance = 300;
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
    }

    public class Texture2D : Texture
    {
        byte[] data;

        public TextureFormat format { get; private set; }
        public int mipmapCount { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            Resize(width, height, format, mipChain);
        }

        public bool Resize(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            mipmapCount = 1;
            int size = Math.Max(width, height);
            while (mipChain && size > 1)
            {
                size /= 2;
                mipmapCount++;
            }
            int bytes = format == TextureFormat.Alpha8 ? 1 : format == TextureFormat.RGB24 ? 3 : 4;
            data = new byte[width * height * bytes];
            return true;
        }

        public byte[] GetRawTextureData() { return (byte[])data.Clone(); }
        public void LoadRawTextureData(byte[] bytes) { data = (byte[])bytes.Clone(); }
        /// <summary>
        /// Apply does nothing in this stub; in Unity it uploads the pixel data to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class Mesh : Object
    {
        Vector3[] vertexArray = new Vector3[0];
        Vector3[] normalArray = new Vector3[0];
        Vector2[] uvArray = new Vector2[0];
        List<int[]> subMeshes = new List<int[]> { new int[0] };
        internal MeshFilter owner;

        public Vector3[] vertices { get { return (Vector3[])vertexArray.Clone(); } set { vertexArray = (Vector3[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])normalArray.Clone(); } set { normalArray = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])uvArray.Clone(); } set { uvArray = (Vector2[])value.Clone(); } }
        public int vertexCount { get { return vertexArray.Length; } }

        public int subMeshCount
        {
            get { return subMeshes.Count; }
            set
            {
                while (subMeshes.Count < value)
                {
                    subMeshes.Add(new int[0]);
                }
                subMeshes.RemoveRange(value, subMeshes.Count - value);
            }
        }

        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] sub in subMeshes)
                {
                    all.AddRange(sub);
                }
                return all.ToArray();
            }
            set { subMeshes = new List<int[]> { (int[])value.Clone() }; }
        }

        public int[] GetTriangles(int subMesh) { return (int[])subMeshes[subMesh].Clone(); }
        public void SetTriangles(int[] values, int subMesh) { subMeshes[subMesh] = (int[])values.Clone(); }

        internal Mesh Copy()
        {
            Mesh copy = new Mesh { name = name + " Instance", vertexArray = vertexArray, normalArray = normalArray, uvArray = uvArray };
            copy.subMeshes = new List<int[]>(subMeshes);
            return copy;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        public Mesh mesh
        {
            get
            {
                if (sharedMesh != null && sharedMesh.owner != this)
                {
                    sharedMesh = sharedMesh.Copy();
                    sharedMesh.owner = this;
                }
                return sharedMesh;
            }
            set
            {
                sharedMesh = value;
                if (value != null)
                {
                    value.owner = this;
                }
            }
        }
    }
}
