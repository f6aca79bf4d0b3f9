// Stand-in for UnityEngine's renderers and assets: Renderer, SpriteRenderer, LineRenderer, TrailRenderer,
// Sprite, Material, Shader, Texture, Texture2D, RenderTexture, TextureFormat, Mesh, Gradient, Gizmos
// (Unity is not available here). They hold the values the game sets; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// Renderer.material creates a blank Material the first time it is read without one set,
    /// LineRenderer keeps its points in an array that positionCount resizes, and textures keep only
    /// their width and height.
    /// </summary>
    public class Renderer : Component
    {
        public bool enabled = true;
        Material m_material;

        public Material material
        {
            get => m_material ?? (m_material = new Material());
            set => m_material = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        public float startWidth = 1, endWidth = 1;
        public Color startColor = Color.white, endColor = Color.white;
        public Gradient colorGradient;
        Vector3[] m_positions = new Vector3[0];

        /// <summary>Resizing keeps the points that remain.</summary>
        public int positionCount
        {
            get => m_positions.Length;
            set => Array.Resize(ref m_positions, Math.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position) => m_positions[index] = position;
        public Vector3 GetPosition(int index) => m_positions[index];

        public void SetPositions(Vector3[] positions) => Array.Copy(positions, m_positions, Math.Min(positions.Length, m_positions.Length));

        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, m_positions.Length);
            Array.Copy(m_positions, positions, n);
            return n;
        }
    }

    public class TrailRenderer : Renderer
    {
        public float startWidth = 1, endWidth = 1;
        public float time = 5;
    }

    [Serializable]
    public class Gradient { }

    public class Sprite : Object { }

    public class Shader : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        internal Material() { }
        /// <summary>
        /// The shader is ignored in this stub, unlike Unity, where this constructor makes the
        /// material use it.
        /// </summary>
        public Material(Shader shader) { }

        public void SetInt(string name, int value) => ints[name] = value;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];

        /// <summary>
        /// Empty in this stub, unlike Unity, which recomputes the mesh's bounds from its vertices.
        /// </summary>
        public void RecalculateBounds() { }
    }

    public enum TextureFormat { ARGB32 = 5 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }

        /// <summary>
        /// Both ReadPixels and Apply are empty in this stub, unlike Unity, where ReadPixels copies
        /// pixels from the active render target into the texture and Apply uploads them to the GPU.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
        public void Apply() { }

        /// <summary>A valid PNG of the texture's size, fully transparent: nothing was rendered.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
                for (int y = 0; y < height; y++) z.Write(new byte[1 + width * 4]);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new MemoryStream();
            ihdr.Write(BigEndian(width)); ihdr.Write(BigEndian(height));
            ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }); // 8-bit RGBA
            Chunk(png, "IHDR", ihdr.ToArray());
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] BigEndian(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            data.CopyTo(body, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            s.Write(BigEndian(data.Length));
            s.Write(body);
            s.Write(BigEndian((int)~crc));
        }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
