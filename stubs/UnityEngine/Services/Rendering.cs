// Stands in for the engine's drawing types: they hold their values and draw nothing
// (shaders, materials, renderers, meshes, textures, sprites, fonts, lights, particles, canvases).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader in this stub, unlike Unity, where Shader.Find returns null
        /// for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    // Properties by name: colours, textures and their "_ST.scale"/"_ST.offset".
    public class Material : Object
    {
        internal readonly Dictionary<string, object> values;
        internal Renderer owner;

        /// <summary>
        /// The shader argument is ignored here, whereas Unity's constructor makes the new material
        /// use that shader.
        /// </summary>
        public Material(Shader shader) => values = new Dictionary<string, object>();

        public Material(Material source)
        {
            name = source.name;
            renderQueue = source.renderQueue;
            values = new Dictionary<string, object>(source.values);
        }

        public int renderQueue { get; set; } = 2000;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetColor(string name, Color value) => values[name] = value;
        public Color GetColor(string name) => values.TryGetValue(name, out var v) ? (Color)v : default;
        public void SetTexture(string name, Texture value) => values[name] = value;
        public void SetTextureScale(string name, Vector2 value) => values[name + "_ST.scale"] = value;
        public void SetTextureOffset(string name, Vector2 value) => values[name + "_ST.offset"] = value;
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetColor(string name, Color value) => values[name] = value;
    }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        internal MaterialPropertyBlock propertyBlock;

        // Like the engine, reading material(s) gives this renderer its own copies on first access.
        public Material material
        {
            get => shared.Length > 0 ? materials[0] : null;
            set => shared = new[] { value };
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < shared.Length; i++)
                    if (shared[i] != null && shared[i].owner != this) shared[i] = new Material(shared[i]) { owner = this };
                return (Material[])shared.Clone();
            }
            set => shared = (Material[])value.Clone();
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) => propertyBlock = properties;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        internal Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get => positions.Length;
            set => System.Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            triangles = new int[0];
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) => Reinitialize(width, height);

        public bool Reinitialize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
            return true;
        }

        public Color[] GetPixels() => (Color[])pixels.Clone();

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length) throw new System.ArgumentException("Array size must be width * height");
            colors.CopyTo(pixels, 0);
        }

        // Nothing is drawn, so the screen reads as opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height && destY + y < height; y++)
                for (int x = 0; x < (int)source.width && destX + x < width; x++)
                    pixels[(destY + y) * width + destX + x] = Color.black;
        }

        /// <summary>
        /// Does nothing in this stub, whereas Unity's Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        // Not a JPEG: the pixels' red, green and blue bytes, row by row (nothing reads the image).
        public byte[] EncodeToJPG(int quality) => pixels.SelectMany(c => new[] { Byte(c.r), Byte(c.g), Byte(c.b) }).ToArray();

        static byte Byte(float v) => (byte)Mathf.Clamp(v * 255f + 0.5f, 0f, 255f);
    }

    public class Sprite : Object
    {
        Sprite() { }

        /// <summary>
        /// Texture, rect and pivot are ignored here, so the sprite carries no image, whereas Unity
        /// builds the sprite from that area of the texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    public class Font : Object { }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
        public float planeDistance { get; set; } = 100f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    public static class QualitySettings
    {
        static int level;

        public static void SetQualityLevel(int index) => level = index;
        public static int GetQualityLevel() => level;
    }
}
