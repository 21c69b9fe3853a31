// Stand-in for the Unity engine's textures, sprites, renderers, materials, UI images, sprite atlases,
// cameras and 2D bodies. Nothing is drawn: textures keep the size read from their PNG header.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }

        public virtual int height { get; protected set; }

        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// mipChain is ignored here, whereas Unity builds mipmaps when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
            format = textureFormat;
        }

        public TextureFormat format { get; }

        /// <summary>The bytes of the last image loaded into this texture.</summary>
        public byte[] imageData { get; private set; }

        internal void Resize(int w, int h)
        {
            width = w;
            height = h;
            _pixels = new Color[w * h];
        }

        internal bool Load(byte[] data)
        {
            if (!TryReadPngSize(data, out var w, out var h)) return false;
            // Unlike Unity, which decodes PNG or JPG bytes into the pixels, this stub reads only a
            // PNG's size and leaves every pixel at default.
            Resize(w, h);
            imageData = data;
            return true;
        }

        /// <summary>Width and height from a PNG's IHDR header; false for bytes that are no PNG.</summary>
        internal static bool TryReadPngSize(byte[] data, out int w, out int h)
        {
            w = h = 0;
            byte[] signature = [0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A];
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(signature)) return false;
            if (data[12] != 'I' || data[13] != 'H' || data[14] != 'D' || data[15] != 'R') return false;
            w = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
            h = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
            return w > 0 && h > 0;
        }

        public bool LoadImage(byte[] data) => Load(data);

        public Color[] GetPixels() => (Color[])_pixels.Clone();

        public void SetPixels(Color[] colors) => _pixels = (Color[])colors.Clone();

        /// <summary>
        /// Empty here, while Unity uploads the pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>Copies the pixels of the active render texture, as far as both reach.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            // Unlike Unity, the source rectangle, destX and destY are ignored and copying always
            // starts at index zero.
            var from = RenderTexture.active.pixels;
            Array.Copy(from, _pixels, Math.Min(from.Length, _pixels.Length));
        }
    }

    public enum RenderTextureFormat
    {
        ARGB32,
        ARGBFloat
    }

    public enum RenderTextureReadWrite
    {
        Default,
        Linear
    }

    public class RenderTexture : Texture
    {
        internal Color[] pixels = [];

        public static RenderTexture active { get; set; }

        /// <summary>
        /// Depth buffer, format and readWrite are ignored, and pixels start empty until a Blit.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) =>
            new() { width = width, height = height };

        public static void ReleaseTemporary(RenderTexture temp) => Object.Destroy(temp);
    }

    public static class Graphics
    {
        /// <summary>
        /// Unity scales the source to the destination, while this stub copies the pixel array as it
        /// is, whatever the sizes.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) => dest.pixels = (source as Texture2D)?.GetPixels() ?? [];
    }

    public static class ImageConversion
    {
        public static bool LoadImage(Texture2D tex, byte[] data) => tex.Load(data);

        /// <summary>
        /// markNonReadable is ignored here.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable) => tex.Load(data);
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 center { get; set; }

        public Vector3 size { get; set; }

        public Vector3 extents => new(size.x / 2, size.y / 2, size.z / 2);

        public Vector3 min => center - extents;

        public Vector3 max => center + extents;
    }

    public enum SpriteMeshType
    {
        FullRect,
        Tight
    }

    public struct SecondarySpriteTexture
    {
        public string name;
        public Texture2D texture;
    }

    public enum SpriteDrawMode
    {
        Simple,
        Sliced,
        Tiled
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public Vector2 pivot { get; private set; }

        public float pixelsPerUnit { get; private set; } = 100f;

        /// <summary>
        /// Unlike Unity, where the pivot moves the centre, the centre here is always zero.
        /// </summary>
        public Bounds bounds => new(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
        }

        public static Sprite CreateSprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType,
            Vector4 border, bool generateFallbackPhysicsShape, SecondarySpriteTexture[] secondaryTexture) =>
            Create(texture, rect, pivot, pixelsPerUnit);
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        public Material material { get; set; } = new();

        /// <summary>
        /// Unlike Unity, where reading material makes a per-renderer copy, both properties here
        /// share one material.
        /// </summary>
        public Material sharedMaterial
        {
            get => material;
            set => material = value;
        }

        public int sortingOrder { get; set; }

        public string sortingLayerName { get; set; } = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        private Sprite _sprite;

        public Sprite sprite
        {
            get => _sprite;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _sprite = value;
        }

        public Color color { get; set; } = Color.white;

        public bool flipX { get; set; }

        public Vector2 size { get; set; }

        public SpriteDrawMode drawMode { get; set; }

        /// <summary>
        /// Scale, rotation and the sprite's pivot are not applied, unlike Unity's world-space
        /// bounds.
        /// </summary>
        public Bounds bounds => new(transform.position, _sprite ? _sprite.bounds.size : Vector3.zero);
    }

    public class Shader : Object
    {
        public static Shader Find(string name) =>
            Resources.FindObjectsOfTypeAll<Shader>().FirstOrDefault(s => s.name == name) ?? new Shader { name = name };
    }

    public class Material : Object
    {
        private Texture _mainTexture;

        public Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            // Only shader, main texture and colour are copied; mainTextureOffset and values set
            // through SetFloat or SetColor are not, unlike Unity, which copies all properties.
            shader = source.shader;
            _mainTexture = source._mainTexture;
            color = source.color;
        }

        public Shader shader { get; set; }

        public Color color { get; set; } = Color.white;

        public Vector2 mainTextureOffset { get; set; }

        public Texture mainTexture
        {
            get => _mainTexture;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _mainTexture = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetTexture(string name, Texture value)
        {
            // Names other than "_MainTex" are dropped, unlike Unity, which keeps every texture
            // property.
            if (name == "_MainTex") _mainTexture = value;
        }

        private readonly Dictionary<string, object> _properties = new();

        public void SetFloat(string name, float value) => _properties[name] = value;

        public void SetColor(string name, Color value) => _properties[name] = value;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        public float orthographicSize { get; set; } = 5f;
    }

    public static class LayerMask
    {
        private static readonly string[] Builtin = ["Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI"];

        /// <summary>
        /// Layer names outside this built-in list give -1 here, since names the project defines are
        /// not known.
        /// </summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(Builtin, layerName);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity { get; set; }

        public float linearVelocityX
        {
            get => linearVelocity.x;
            set => linearVelocity = new Vector2(value, linearVelocity.y);
        }

        public float linearVelocityY
        {
            get => linearVelocity.y;
            set => linearVelocity = new Vector2(linearVelocity.x, value);
        }

        public float gravityScale { get; set; } = 1f;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        private Sprite _sprite;

        public Sprite sprite
        {
            get => _sprite;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _sprite = value;
        }

        public Color color { get; set; } = Color.white;
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        private readonly Sprite[] _sprites;

        public SpriteAtlas(params Sprite[] sprites)
        {
            _sprites = sprites;
        }

        public int spriteCount => _sprites.Length;

        /// <summary>Like Unity, fills the array with copies of the atlas's sprites and returns the count.</summary>
        public int GetSprites(Sprite[] sprites)
        {
            var count = Math.Min(sprites.Length, _sprites.Length);
            for (var i = 0; i < count; i++)
                sprites[i] = Sprite.Create(_sprites[i].texture, _sprites[i].rect, _sprites[i].pivot, _sprites[i].pixelsPerUnit);
            return count;
        }
    }

    public static class SpriteAtlasManager
    {
        public static event Action<SpriteAtlas> atlasRegistered;

        /// <summary>What the engine does when an atlas is loaded: tells the listeners.</summary>
        public static void Register(SpriteAtlas atlas) => atlasRegistered?.Invoke(atlas);

        internal static void ClearListeners() => atlasRegistered = null;
    }
}
