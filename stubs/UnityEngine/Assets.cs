// Stand-in of the Unity engine (UnityEngine): assets (meshes, materials, textures, asset bundles).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using StbImageSharp;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];
        private int[] _triangles = new int[0];

        /// <summary>Copied in and out, as in Unity.</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set { _vertices = (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])_uv.Clone(); }
            set { _uv = (Vector2[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])_triangles.Clone(); }
            // Indices are not checked against the vertex count, whereas Unity checks them.
            set { _triangles = (int[])value.Clone(); }
        }

        public int vertexCount { get { return _vertices.Length; } }
    }

    public sealed class Shader : Object
    {
        /// <summary>The stand-in has no shader code: Find gives a shader of that name.</summary>
        public static Shader Find(string name) { return new Shader() { name = name }; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }

        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
        public float GetFloat(string propertyName) { float v; floats.TryGetValue(propertyName, out v); return v; }
        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
        public Color GetColor(string propertyName) { Color v; colors.TryGetValue(propertyName, out v); return v; }
        public void SetTexture(string propertyName, Texture value) { textures[propertyName] = value; }
        public Texture GetTexture(string propertyName) { Texture v; textures.TryGetValue(propertyName, out v); return v; }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private byte[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The mipmap flag is ignored, and no mip chain is kept.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.format = format;
            Resize(width, height);
        }

        public TextureFormat format { get; private set; }

        private int PixelSize { get { return format == TextureFormat.RGB24 ? 3 : 4; } }

        private void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new byte[w * h * PixelSize];
        }

        /// <summary>Takes the size of PNG or JPEG bytes (the pixels are not decoded); false for other data.</summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                ImageInfo? info = ImageInfo.FromStream(new MemoryStream(data));
                if (info == null) return false;
                // The new buffer is all zero and the format is kept as given, whereas Unity fills
                // the texture with the decoded pixels.
                Resize(info.Value.Width, info.Value.Height);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Copies the screen, which the stand-in keeps blank (black), into this texture.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            // The source rect and the destination offsets are ignored, so the whole texture is
            // cleared, whereas Unity writes only the rectangle it reads, at destX and destY.
            Array.Clear(pixels, 0, pixels.Length);
        }

        /// <summary>
        /// This does nothing, whereas Unity uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        public byte[] GetRawTextureData() { return (byte[])pixels.Clone(); }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
    }

    /// <summary>
    /// The stand-in's own bundle format: a zip archive. An entry NAME.mesh (little-endian float x, y, z per
    /// vertex) is a GameObject NAME with a SkinnedMeshRenderer holding that mesh; any other entry is a
    /// TextAsset of its bytes, named without its extension.
    /// </summary>
    public sealed class AssetBundle : Object
    {
        private List<Object> assets = new List<Object>();

        internal static AssetBundle FromBytes(byte[] data)
        {
            AssetBundle bundle = new AssetBundle();
            using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    byte[] bytes;
                    using (Stream s = entry.Open())
                    using (MemoryStream ms = new MemoryStream())
                    {
                        s.CopyTo(ms);
                        bytes = ms.ToArray();
                    }
                    string name = Path.GetFileNameWithoutExtension(entry.Name);
                    if (Path.GetExtension(entry.Name) == ".mesh")
                    {
                        Vector3[] v = new Vector3[bytes.Length / 12];
                        for (int i = 0; i < v.Length; i++)
                        {
                            v[i] = new Vector3(BitConverter.ToSingle(bytes, i * 12), BitConverter.ToSingle(bytes, i * 12 + 4), BitConverter.ToSingle(bytes, i * 12 + 8));
                        }
                        GameObject go = new GameObject(name, false);
                        go.AddComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh() { name = name, vertices = v, uv = new Vector2[v.Length] };
                        bundle.assets.Add(go);
                    }
                    else
                    {
                        bundle.assets.Add(new TextAsset() { name = name, bytes = bytes });
                    }
                }
            }
            return bundle;
        }

        public Object[] LoadAll(Type type) { return assets.Where(p => type.IsInstanceOfType(p)).ToArray(); }

        public Object Load(string name, Type type) { return assets.FirstOrDefault(p => p.name == name && type.IsInstanceOfType(p)); }

        /// <summary>With true the loaded assets are destroyed too; with false they stay usable.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) assets.ForEach(p => p.destroyed = true);
            assets = new List<Object>();
            destroyed = true;
        }
    }

    public static class Resources
    {
        /// <summary>
        /// This frees nothing, whereas Unity unloads assets that are no longer referenced.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }
}
