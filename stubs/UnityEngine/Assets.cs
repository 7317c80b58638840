// Stands in for Unity: asset objects (textures, materials, shaders, sprites, meshes, text, clips); they hold what is set on them.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2,
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        Default = 7,
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
        public Vector2 texelSize => new Vector2(1f / width, 1f / height);
    }

    /// <summary>A picture held as pixels in memory; nothing is drawn.</summary>
    public class Texture2D : Texture
    {
        private Color[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            base.width = Math.Max(1, width);
            base.height = Math.Max(1, height);
            format = textureFormat;
            m_Pixels = new Color[base.width * base.height];
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }

        public TextureFormat format { get; private set; }

        /// <summary>
        /// Builds a new 4x4 texture on each read, while Unity hands back one shared texture, so
        /// changes made to one result do not show in the next.
        /// </summary>
        public static Texture2D whiteTexture
        {
            get
            {
                Texture2D t = new Texture2D(4, 4);
                for (int i = 0; i < t.m_Pixels.Length; i++) t.m_Pixels[i] = Color.white;
                return t;
            }
        }

        public static Texture2D blackTexture => new Texture2D(4, 4);

        /// <summary>
        /// Always clamps coordinates outside the texture to the edge, whereas Unity repeats them
        /// when wrapMode is Repeat, which is the default here too.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return m_Pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            m_Pixels[y * width + x] = color;
        }

        public Color[] GetPixels() => (Color[])m_Pixels.Clone();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }

        public void SetPixels(Color[] colors)
        {
            Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length));
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        public Color32[] GetPixels32()
        {
            Color32[] r = new Color32[m_Pixels.Length];
            for (int i = 0; i < r.Length; i++) r[i] = m_Pixels[i];
            return r;
        }

        public void SetPixels32(Color32[] colors)
        {
            for (int i = 0; i < colors.Length && i < m_Pixels.Length; i++) m_Pixels[i] = colors[i];
        }

        public bool Resize(int width, int height)
        {
            base.width = Math.Max(1, width);
            base.height = Math.Max(1, height);
            m_Pixels = new Color[base.width * base.height];
            return true;
        }

        /// <summary>
        /// Packs the textures into this one, left to right in rows no wider than this texture, copying their
        /// pixels; answers each one's place in 0..1 coordinates (a zero rect for a missing texture).
        /// </summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding) => PackTextures(textures, padding, 2048);

        /// <summary>
        /// maximumAtlasSize is ignored, so the atlas may grow past it, while Unity shrinks the
        /// textures to fit.
        /// </summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
        {
            int rowWidth = Math.Max(width, 1);
            int x = 0, y = 0, rowHeight = 0, usedWidth = 1;
            Vector2Int[] places = new Vector2Int[textures.Length];
            for (int i = 0; i < textures.Length; i++)
            {
                Texture2D t = textures[i];
                if (t == null) continue;
                if (x > 0 && x + t.width > rowWidth)
                {
                    x = 0;
                    y += rowHeight + padding;
                    rowHeight = 0;
                }
                places[i] = new Vector2Int(x, y);
                x += t.width + padding;
                usedWidth = Math.Max(usedWidth, x - padding);
                rowHeight = Math.Max(rowHeight, t.height);
            }
            int w = Math.Max(usedWidth, 1), h = Math.Max(y + rowHeight, 1);
            Resize(w, h);
            Rect[] rects = new Rect[textures.Length];
            for (int i = 0; i < textures.Length; i++)
            {
                Texture2D t = textures[i];
                if (t == null) continue;
                SetPixels(places[i].x, places[i].y, t.width, t.height, t.GetPixels());
                rects[i] = new Rect((float)places[i].x / w, (float)places[i].y / h, (float)t.width / w, (float)t.height / h);
            }
            return rects;
        }

        private struct Vector2Int
        {
            public readonly int x, y;
            public Vector2Int(int x, int y) { this.x = x; this.y = y; }
        }

        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        /// <summary>Copies pixels from the active RenderTexture (what Graphics.Blit put there).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            // With no active RenderTexture nothing is copied, whereas Unity reads from the screen.
            RenderTexture rt = RenderTexture.active;
            if (rt == null) return;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                    SetPixel(destX + i, destY + j, rt.Sample((int)source.x + i, (int)source.y + j));
        }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) => ReadPixels(source, destX, destY);

        /// <summary>Keeps the encoded bytes as they are (nothing decodes images here) and answers true.</summary>
        public bool LoadImage(byte[] data)
        {
            // Width, height and pixels stay as they were, while Unity resizes the texture to the
            // decoded image and replaces its pixels.
            m_Encoded = data;
            return data != null;
        }

        public bool LoadImage(byte[] data, bool markNonReadable) => LoadImage(data);

        private byte[] m_Encoded;

        /// <summary>The bytes last loaded, else a small uncompressed description of the pixels.</summary>
        public byte[] EncodeToPNG() => m_Encoded ?? Encode();
        public byte[] EncodeToJPG() => m_Encoded ?? Encode();
        public byte[] EncodeToJPG(int quality) => EncodeToJPG();

        private byte[] Encode()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("TEX ").Append(width).Append('x').Append(height);
            return Encoding.ASCII.GetBytes(sb.ToString());
        }
    }

    public class RenderTexture : Texture
    {
        private static RenderTexture s_Active;

        private Color[] m_Pixels;

        public RenderTexture(int width, int height, int depth)
        {
            base.width = Math.Max(1, width);
            base.height = Math.Max(1, height);
            this.depth = depth;
            m_Pixels = new Color[base.width * base.height];
        }

        internal Color Sample(int x, int y) => m_Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];

        /// <summary>Fills this texture from another, scaled by nearest pixel (Graphics.Blit).</summary>
        internal void CopyFrom(Texture source)
        {
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int sx = x * source.width / width, sy = y * source.height / height;
                    m_Pixels[y * width + x] = source is Texture2D t ? t.GetPixel(sx, sy) : source is RenderTexture r ? r.Sample(sx, sy) : Color.clear;
                }
        }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;

        public static RenderTexture active { get => s_Active; set => s_Active = value; }

        /// <summary>
        /// Each call makes a new texture and ReleaseTemporary does nothing, while Unity reuses
        /// released textures from a pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 0);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => new RenderTexture(width, height, depthBuffer);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) => new RenderTexture(width, height, depthBuffer, format);
        public static void ReleaseTemporary(RenderTexture temp) { }

        public bool Create() => true;
        public void Release() { }
    }

    public sealed class Shader : Object
    {
        private Shader(string name) { this.name = name; }

        /// <summary>Any shader asked for exists: shaders draw nothing here.</summary>
        public static Shader Find(string name) => new Shader(name);

        /// <summary>
        /// Ids come from string.GetHashCode, so they are not the ids Unity would give.
        /// </summary>
        public static int PropertyToID(string name) => name.GetHashCode();
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            foreach (KeyValuePair<string, object> p in source.m_Values) m_Values[p.Key] = p.Value;
            name = source.name;
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        private T Get<T>(string name, T def) => m_Values.TryGetValue(name, out object v) && v is T t ? t : def;

        /// <summary>
        /// Always true, whatever the shader, unlike Unity, which answers whether the shader
        /// declares the property.
        /// </summary>
        public bool HasProperty(string name) => true;
        public void SetColor(string name, Color value) => m_Values[name] = value;
        public Color GetColor(string name) => Get(name, Color.white);
        public void SetFloat(string name, float value) => m_Values[name] = value;
        public float GetFloat(string name) => Get(name, 0f);
        public void SetInt(string name, int value) => m_Values[name] = value;
        public int GetInt(string name) => Get(name, 0);
        public void SetVector(string name, Vector4 value) => m_Values[name] = value;
        public Vector4 GetVector(string name) => Get(name, Vector4.zero);
        public void SetTexture(string name, Texture value) => m_Values[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        /// <summary>
        /// Offset and scale are kept only under their own keys, so setting them for "_MainTex" does
        /// not change mainTextureOffset or mainTextureScale. In Unity those properties read and
        /// write that same value.
        /// </summary>
        public void SetTextureOffset(string name, Vector2 value) => m_Values[name + "_ST_offset"] = value;
        public void SetTextureScale(string name, Vector2 value) => m_Values[name + "_ST_scale"] = value;
        public void EnableKeyword(string keyword) => m_Values["#" + keyword] = true;
        public void DisableKeyword(string keyword) => m_Values.Remove("#" + keyword);
        public bool IsKeywordEnabled(string keyword) => m_Values.ContainsKey("#" + keyword);
        public void CopyPropertiesFromMaterial(Material mat)
        {
            foreach (KeyValuePair<string, object> p in mat.m_Values) m_Values[p.Key] = p.Value;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        /// <summary>
        /// Centred on zero whatever the pivot, while Unity shifts the bounds by the pivot.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
    }

    [Serializable]
    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
        public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        public bool Contains(Vector3 p)
        {
            Vector3 a = min, b = max;
            return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z;
        }

        public void Encapsulate(Vector3 point)
        {
            Vector3 a = Vector3.Min(min, point), b = Vector3.Max(max, point);
            center = (a + b) * 0.5f;
            extents = (b - a) * 0.5f;
        }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
        public int subMeshCount { get; set; } = 1;
        public int vertexCount => vertices.Length;
        public Bounds bounds { get; set; }

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            uv = new Vector2[0];
            colors = new Color[0];
            normals = new Vector3[0];
        }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>
        /// Leaves normals as they are, while Unity computes them from the triangles.
        /// </summary>
        public void RecalculateNormals() { }

        /// <summary>Joins the meshes' vertices and triangles (matrices are not applied: nothing is drawn).</summary>
        public void CombineMeshes(CombineInstance[] combine) => CombineMeshes(combine, true, true);
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) => CombineMeshes(combine, mergeSubMeshes, true);

        /// <summary>
        /// Normals and colors keep their old values, and subMeshIndex and mergeSubMeshes are
        /// ignored, while Unity combines and splits those too.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> vs = new List<Vector3>();
            List<int> ts = new List<int>();
            List<Vector2> uvs = new List<Vector2>();
            List<BoneWeight> bws = new List<BoneWeight>();
            HashSet<Mesh> done = new HashSet<Mesh>();
            foreach (CombineInstance ci in combine)
            {
                // Each submesh of a mesh shares its vertices: they are taken once per mesh.
                if (ci.mesh == null || !done.Add(ci.mesh)) continue;
                int start = vs.Count;
                vs.AddRange(ci.mesh.vertices);
                uvs.AddRange(ci.mesh.uv);
                bws.AddRange(ci.mesh.boneWeights);
                foreach (int t in ci.mesh.triangles) ts.Add(start + t);
            }
            vertices = vs.ToArray();
            triangles = ts.ToArray();
            uv = uvs.ToArray();
            boneWeights = bws.ToArray();
        }
    }

    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
        public float weight0 { get; set; }
        public float weight1 { get; set; }
        public float weight2 { get; set; }
        public float weight3 { get; set; }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public struct Matrix4x4
    {
        /// <summary>
        /// All sixteen entries are zero, unlike Unity's identity, which has ones on its diagonal.
        /// </summary>
        public static Matrix4x4 identity => new Matrix4x4();
    }

    /// <summary>Text or bytes loaded as an asset.</summary>
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }

        public string text => Encoding.UTF8.GetString(m_Bytes);
        public byte[] bytes => m_Bytes;
        public override string ToString() => text;
    }
}
