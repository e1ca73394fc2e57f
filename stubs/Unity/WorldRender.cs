// Stand-in for the Unity engine's rendering, animation and sound: renderers, meshes, materials, shaders, textures (files via StbImageSharp/StbImageWriteSharp), sprites, canvases, an Animator, audio (nothing renders or animates; the screen reads back blank; a played clip prints its name).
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
        public uint renderingLayerMask { get; set; } = 1;
        public Bounds bounds => transform.ToWorld(Collider.FilterMesh(this) is Mesh mesh && mesh ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one));

        public Material[] sharedMaterials
        {
            get => (Material[])_materials.Clone();
            set => _materials = value == null ? Array.Empty<Material>() : (Material[])value.Clone();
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

        internal override void OnCloned(Component source)
        {
            _materials = (Material[])((Renderer)source)._materials.Clone();
            _instances = new HashSet<Material>();
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Mesh : Object
    {
        private Vector3[] _vertices = Array.Empty<Vector3>();

        public Bounds bounds { get; set; }

        // Setting vertices recalculates the bounds, as in Unity.
        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set
            {
                _vertices = (Vector3[])value.Clone();
                bounds = _vertices.Length == 0 ? default : WorldBounds.Enclose(_vertices);
            }
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> Shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            if (!Shaders.TryGetValue(name, out var shader) || !shader) Shaders[name] = shader = new Shader { name = name };
            return shader;
        }

        public static int PropertyToID(string name)
        {
            lock (Ids)
            {
                if (!Ids.TryGetValue(name, out var id)) Ids[name] = id = Ids.Count + 1;
                return id;
            }
        }
    }

    public class Material : Object
    {
        private static readonly int BaseColor = Shader.PropertyToID("_BaseColor");
        private struct Property { public int Id; public char Kind; public object Value; }

        // Lists (not dictionaries) so that Instantiate(material) copies them.
        private List<Property> _properties = new List<Property>();
        private List<string> _keywords = new List<string>();

        public Shader shader { get; set; }

        public Material(Shader shader) => this.shader = shader;

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _properties = new List<Property>(source._properties);
            _keywords = new List<string>(source._keywords);
        }

        public Color color { get => GetColor(BaseColor); set => SetColor(BaseColor, value); }

        public bool IsKeywordEnabled(string keyword) => _keywords.Contains(keyword);
        public void EnableKeyword(string keyword) { if (!_keywords.Contains(keyword)) _keywords.Add(keyword); }
        public void DisableKeyword(string keyword) => _keywords.Remove(keyword);

        public void SetColor(int nameID, Color value) => Set(nameID, 'c', value);
        public Color GetColor(int nameID) => Get(nameID, 'c', nameID == BaseColor ? Color.white : Color.black);
        public void SetTexture(int nameID, Texture value) => Set(nameID, 't', value);
        public void SetTextureScale(int nameID, Vector2 value) => Set(nameID, 's', value);
        public void SetVector(int nameID, Vector4 value) => Set(nameID, 'v', value);
        public Vector4 GetVector(int nameID) => Get(nameID, 'v', default(Vector4));

        private void Set(int id, char kind, object value)
        {
            _properties.RemoveAll(p => p.Id == id && p.Kind == kind);
            _properties.Add(new Property { Id = id, Kind = kind, Value = value });
        }

        private T Get<T>(int id, char kind, T fallback)
        {
            foreach (var p in _properties) if (p.Id == id && p.Kind == kind) return (T)p.Value;
            return fallback;
        }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    // Pixels are kept as RGBA bytes, bottom row first, as Unity keeps them.
    public class Texture2D : Texture
    {
        private byte[] _rgba;

        public Texture2D(int width, int height) => Resize(width, height);
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        private void Resize(int w, int h)
        {
            width = w;
            height = h;
            _rgba = new byte[w * h * 4];
        }

        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        // Nothing renders: the screen reads back opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (var y = Math.Max(destY, 0); y < Math.Min(destY + (int)source.height, height); y++)
            for (var x = Math.Max(destX, 0); x < Math.Min(destX + (int)source.width, width); x++)
            {
                var i = (y * width + x) * 4;
                _rgba[i] = _rgba[i + 1] = _rgba[i + 2] = 0;
                _rgba[i + 3] = 255;
            }
        }

        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult image;
            try { image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            Resize(image.Width, image.Height);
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

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, name = texture ? texture.name : "" };
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    // Lights nothing; only its enabled state is kept.
    public class Light : Behaviour { }

    // No animation plays.
    public class Animator : Behaviour
    {
        public static int StringToHash(string name) => Shader.PropertyToID(name);
        public void SetInteger(int id, int value) { }
    }

    public class AudioClip : Object
    {
        // A silent placeholder clip; the game's sounds are known by name only.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name };
    }

    // No sound device: playing prints the clip's name.
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (!clip) Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
            else if (!isActiveAndEnabled) Debug.LogWarning("Can not play a disabled audio source");
            else Console.WriteLine("[sound] " + clip.name);
        }
    }
}
