// Stand-in for the Unity engine's world: Camera, Physics queries over collider bounds (no simulation), colliders, Rigidbody, ParentConstraint, CreatePrimitive and Addressables' InstantiateAsync (nothing renders).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private const float NEAR_CLIP_PLANE = 0.3f;

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;

        // No tags here: the camera named "MainCamera" / "Main Camera", else the first enabled one on an active object.
        public static Camera main
        {
            get
            {
                var all = EngineHost.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled).ToList();
                return all.FirstOrDefault(c => c.name == "MainCamera" || c.name == "Main Camera") ?? all.FirstOrDefault();
            }
        }

        // An orthographic view over Screen.width x Screen.height, orthographicSize high from the centre.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var t = transform;
            float x = position.x / Screen.width * 2f - 1f, y = position.y / Screen.height * 2f - 1f;
            return t.position + t.forward * position.z + t.right * (x * orthographicSize * Screen.width / Screen.height) + t.up * (y * orthographicSize);
        }

        public Ray ScreenPointToRay(Vector3 position) =>
            new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, NEAR_CLIP_PLANE)), transform.forward);
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);

        // Nearest collider whose world bounds the ray meets; a ray starting on or inside bounds hits at distance 0.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            if (ray.direction == Vector3.zero) return false;
            foreach (var c in Colliders(layerMask))
            {
                if (!Slab(c.bounds, ray, out var distance) || distance > maxDistance) continue;
                if (hitInfo.collider && distance >= hitInfo.distance) continue;
                hitInfo = new RaycastHit { point = ray.origin + ray.direction * distance, distance = distance, collider = c };
            }
            return hitInfo.collider;
        }

        // Sphere against each collider's world bounds; bounds that only touch the sphere do not overlap.
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers) =>
            Colliders(layerMask).Where(c => (Vector3.Min(Vector3.Max(position, c.bounds.min), c.bounds.max) - position).sqrMagnitude < radius * radius).ToArray();

        // The box's world AABB against each collider's bounds, strictly (touching is not overlapping).
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers)
        {
            var box = WorldBounds.Enclose(WorldBounds.Corners(-halfExtents, halfExtents).Select(p => center + orientation * p));
            return Colliders(layerMask).Where(c =>
            {
                Vector3 lo = Vector3.Max(box.min, c.bounds.min), hi = Vector3.Min(box.max, c.bounds.max);
                return lo.x < hi.x && lo.y < hi.y && lo.z < hi.z;
            }).ToArray();
        }

        private static IEnumerable<Collider> Colliders(int layerMask) =>
            EngineHost.AllObjects().Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled && c.HasShape);

        private static bool Slab(Bounds b, Ray ray, out float distance)
        {
            float near = 0f, far = float.PositiveInfinity;
            float[] lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
            float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z }, direction = { ray.direction.x, ray.direction.y, ray.direction.z };
            distance = 0f;
            for (var i = 0; i < 3; i++)
            {
                if (Math.Abs(direction[i]) < 1e-9f)
                {
                    if (origin[i] < lo[i] || origin[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - origin[i]) / direction[i], t2 = (hi[i] - origin[i]) / direction[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far;
        }
    }

    internal static class WorldBounds
    {
        // World AABB of a local box carried through the transform.
        internal static Bounds ToWorld(this Transform t, Bounds local) => Enclose(Corners(local.min, local.max).Select(t.TransformPoint));

        internal static IEnumerable<Vector3> Corners(Vector3 lo, Vector3 hi) =>
            Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z));

        internal static Bounds Enclose(IEnumerable<Vector3> points)
        {
            var world = new Bounds();
            world.SetMinMax(points.Aggregate(Vector3.Min), points.Aggregate(Vector3.Max));
            return world;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Bounds bounds => transform.ToWorld(LocalBounds);
        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);
        internal virtual bool HasShape => true;

        internal static Mesh FilterMesh(Component c)
        {
            var filter = c.GetComponent<MeshFilter>();
            return filter ? filter.sharedMesh : null;
        }
    }

    public class BoxCollider : Collider
    {
        private bool _fitted;
        private Vector3 _center, _size;

        public Vector3 center { get { Fit(); return _center; } set { Fit(); _center = value; } }
        public Vector3 size { get { Fit(); return _size; } set { Fit(); _size = value; } }
        internal override Bounds LocalBounds => new Bounds(center, size);

        // As Unity does when the collider is added: it fits the mesh beside it, else a unit box.
        private void Fit()
        {
            if (_fitted) return;
            _fitted = true;
            var mesh = FilterMesh(this);
            var b = mesh ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
            _center = b.center;
            _size = b.size;
        }
    }

    public enum MeshColliderCookingOptions { None = 0 }

    public class MeshCollider : Collider
    {
        private bool _meshSet;
        private Mesh _mesh;

        public bool convex { get; set; }
        public MeshColliderCookingOptions cookingOptions { get; set; }

        // Added beside a MeshFilter, it takes that mesh.
        public Mesh sharedMesh
        {
            get
            {
                if (!_meshSet) { _meshSet = true; _mesh = FilterMesh(this); }
                return _mesh;
            }
            set { _meshSet = true; _mesh = value; }
        }

        internal override Bounds LocalBounds => sharedMesh ? sharedMesh.bounds : base.LocalBounds;
        internal override bool HasShape => sharedMesh;
    }

    public class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
    }

    public enum PrimitiveType { Cube = 3 }

    public partial class GameObject
    {
        private static Mesh s_cube;
        private static Material s_defaultMaterial;

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = s_cube ??= new Mesh { name = "Cube", vertices = WorldBounds.Corners(Vector3.one * -0.5f, Vector3.one * 0.5f).ToArray() };
            go.AddComponent<MeshRenderer>().sharedMaterial = s_defaultMaterial ??= new Material(Shader.Find("Standard")) { name = "Default-Material" };
            go.AddComponent<BoxCollider>();
            return go;
        }
    }
}

namespace UnityEngine.Animations
{
    public struct ConstraintSource
    {
        public Transform sourceTransform { get; set; }
        public float weight { get; set; }
    }

    // Applied each frame in EngineHost.Tick (after Update): the object sits at source.position + source.rotation * offset, turned by the rotation offset.
    public sealed class ParentConstraint : Behaviour
    {
        private static readonly List<ParentConstraint> Live = new List<ParentConstraint>();
        private List<ConstraintSource> _sources = new List<ConstraintSource>();
        private List<Vector3> _translationOffsets = new List<Vector3>(), _rotationOffsets = new List<Vector3>();

        static ParentConstraint() => EngineHost.Tick += ApplyAll;

        public ParentConstraint() => Live.Add(this);

        public bool constraintActive { get; set; }
        public Vector3 translationAtRest { get; set; }
        public Vector3 rotationAtRest { get; set; }

        public int AddSource(ConstraintSource source)
        {
            _sources.Add(source);
            _translationOffsets.Add(Vector3.zero);
            _rotationOffsets.Add(Vector3.zero);
            return _sources.Count - 1;
        }

        public ConstraintSource GetSource(int index) => _sources[index];
        public void SetTranslationOffset(int index, Vector3 value) => _translationOffsets[index] = value;
        public void SetRotationOffset(int index, Vector3 value) => _rotationOffsets[index] = value;

        private static void ApplyAll()
        {
            Live.RemoveAll(c => !c);
            foreach (var c in Live.ToArray())
                if (c.enabled && c.constraintActive && c.gameObject.activeInHierarchy) c.Apply();
        }

        private void Apply()
        {
            var position = Vector3.zero;
            Quaternion? rotation = null;
            float total = 0f;
            for (var i = 0; i < _sources.Count; i++)
            {
                var source = _sources[i].sourceTransform;
                var weight = _sources[i].weight;
                if (!source || weight <= 0f) continue;
                position += (source.position + source.rotation * _translationOffsets[i]) * weight;
                rotation ??= source.rotation * Quaternion.Euler(_rotationOffsets[i]);
                total += weight;
            }
            if (total <= 0f)
            {
                transform.localPosition = translationAtRest;
                transform.localEulerAngles = rotationAtRest;
                return;
            }
            transform.position = position / total;
            transform.rotation = rotation.Value;
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    // The game's Storage builds one around a prefab; Unity's holds an asset GUID.
    [Serializable]
    public class AssetReference
    {
        private readonly GameObject _prefab;

        public AssetReference(GameObject prefab) => _prefab = prefab;

        // Completes on a later frame with an active clone, as Addressables' loading does.
        public AsyncOperationHandle<GameObject> InstantiateAsync(Vector3 position, Quaternion rotation, Transform parent = null)
        {
            var operation = new Operation<GameObject>();
            EngineHost.Later(() =>
            {
                GameObject clone = null;
                Exception error = null;
                try
                {
                    if (!_prefab) throw new InvalidOperationException("AssetReference has no prefab.");
                    clone = Object.Instantiate(_prefab, position, rotation, parent);
                    clone.SetActive(true);
                }
                catch (Exception e)
                {
                    error = e;
                }
                operation.Complete(clone, error);
            });
            return new AsyncOperationHandle<GameObject>(operation);
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    internal sealed class Operation<T>
    {
        internal readonly TaskCompletionSource<T> Source = new TaskCompletionSource<T>();
        internal AsyncOperationStatus Status;
        internal T Result;
        internal Action<AsyncOperationHandle<T>> Completed;

        internal void Complete(T result, Exception error)
        {
            Result = result;
            Status = error == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            if (error != null) Debug.LogException(error);
            var handlers = Completed;
            Completed = null;
            try { handlers?.Invoke(new AsyncOperationHandle<T>(this)); }
            finally { Source.TrySetResult(result); }
        }
    }

    public struct AsyncOperationHandle<TObject>
    {
        private readonly Operation<TObject> _operation;

        internal AsyncOperationHandle(Operation<TObject> operation) => _operation = operation;

        public bool IsDone => _operation.Status != AsyncOperationStatus.None;
        public AsyncOperationStatus Status => _operation.Status;
        public TObject Result => _operation.Result;
        public Task<TObject> Task => _operation.Source.Task;

        // Subscribing after completion calls back on the next frame, as Unity does.
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                if (!IsDone) { _operation.Completed += value; return; }
                var handle = this;
                EngineHost.Later(() => value(handle));
            }
            remove => _operation.Completed -= value;
        }
    }
}
