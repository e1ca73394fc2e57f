// Stand-in for the Unity engine's rendering, animation and sound: renderers, meshes, materials, shaders, textures (files via StbImageSharp/StbImageWriteSharp), sprites, canvases, an Animator, audio (nothing renders, animates or sounds).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _materials = Array.Empty<Material>();
        [NonSerialized] private HashSet<Material> _instances = new HashSet<Material>();

        public bool enabled { get; set; } = true;
        public uint renderingLayerMask { get; set; }
        public Bounds bounds => transform.ToWorld(Collider.MeshBounds(this) ?? new Bounds(Vector3.zero, Vector3.one));

        public Material[] sharedMaterials
        {
            get => (Material[])_materials.Clone();
            set => _materials = (Material[])value.Clone();
        }

        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set => SetFirst(value);
        }

        // As Unity does, the first read copies each shared material into an instance of this renderer's own.
        public Material[] materials
        {
            get
            {
                for (var i = 0; i < _materials.Length; i++)
                {
                    var m = _materials[i];
                    if (!m || _instances.Contains(m)) continue;
                    _materials[i] = new Material(m) { name = m.name + " (Instance)" };
                    _instances.Add(_materials[i]);
                }
                return (Material[])_materials.Clone();
            }
            set => sharedMaterials = value;
        }

        public Material material
        {
            get => materials.FirstOrDefault();
            set => SetFirst(value);
        }

        private void SetFirst(Material value)
        {
            if (_materials.Length == 0) _materials = new Material[1];
            _materials[0] = value;
        }

        internal override void OnCloned(Component source) => _instances = new HashSet<Material>();
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Mesh : Object
    {
        public Bounds bounds { get; set; }
        public Vector3[] vertices { set => bounds = value.Length == 0 ? default : WorldBounds.Enclose(value); }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();

        /// <summary>
        /// Any name gives a new shader in this stub, unlike Unity, where Find returns null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };

        public static int PropertyToID(string name)
        {
            if (!Ids.TryGetValue(name, out var id)) Ids[name] = id = Ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        private Dictionary<int, object> _properties = new Dictionary<int, object>();
        private HashSet<string> _keywords = new HashSet<string>();

        /// <summary>
        /// The shader argument is ignored in this stub; Unity's material keeps the shader and takes
        /// its properties from it.
        /// </summary>
        public Material(Shader shader) { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            _properties = new Dictionary<int, object>(source._properties);
            _keywords = new HashSet<string>(source._keywords);
        }

        /// <summary>
        /// This colour is kept apart from the SetColor table, so SetColor on the main colour
        /// property leaves it unchanged, unlike Unity, where color reads and writes the shader's
        /// main colour property.
        /// </summary>
        public Color color { get; set; } = Color.white;

        public bool IsKeywordEnabled(string keyword) => _keywords.Contains(keyword);
        public void EnableKeyword(string keyword) => _keywords.Add(keyword);
        public void DisableKeyword(string keyword) => _keywords.Remove(keyword);

        public void SetColor(int nameID, Color value) => _properties[nameID] = value;
        public void SetTexture(int nameID, Texture2D value) => _properties[nameID] = value;
        public void SetTextureScale(int nameID, Vector2 value) => _properties[nameID] = value;
        public void SetVector(int nameID, Vector4 value) => _properties[nameID] = value;
    }

    public enum TextureFormat { ARGB32 = 5 }

    // Pixels are kept as RGBA bytes, bottom row first, as Unity keeps them.
    public class Texture2D : Object
    {
        private byte[] _rgba;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _rgba = new byte[width * height * 4];
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        public int width { get; private set; }
        public int height { get; private set; }

        public void Apply() { }

        // Nothing renders: the screen reads back opaque black (the game reads it whole).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (var i = 0; i < _rgba.Length; i++) _rgba[i] = (byte)(i % 4 == 3 ? 255 : 0);
        }

        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult image;
            // Data that cannot be decoded returns false and leaves the texture unchanged, whereas
            // Unity's LoadImage replaces the texture with a small question-mark image.
            try { image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch { return false; }
            width = image.Width;
            height = image.Height;
            _rgba = Flip(image.Data, width, height);
            return true;
        }

        public byte[] EncodeToPNG()
        {
            using var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(Flip(_rgba, width, height), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        private static byte[] Flip(byte[] rgba, int w, int h)
        {
            var flipped = new byte[w * h * 4];
            for (var y = 0; y < h; y++) Array.Copy(rgba, y * w * 4, flipped, (h - 1 - y) * w * 4, w * 4);
            return flipped;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// The rect and pivot are ignored in this stub; Unity's sprite keeps both and can use only
        /// part of the texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public class Light : Behaviour { }

    public class Animator : Behaviour
    {
        public static int StringToHash(string name) => Shader.PropertyToID(name);
        public void SetInteger(int id, int value) { }
    }

    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name };
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            if (isActiveAndEnabled) Console.WriteLine("[sound] " + clip.name);
        }
    }
}
