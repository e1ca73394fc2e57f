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

        /// <summary>
        /// This stub takes the first enabled camera on any active object and ignores tags, unlike
        /// Unity, which returns the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main =>
            EngineHost.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Camera>()).FirstOrDefault(c => c.enabled);

        // An orthographic view over the screen, orthographicSize high from the centre.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // The orthographic flag is never read, so a perspective camera maps points as this
            // flat view too, unlike Unity, which projects them through the camera's frustum.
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
        public Collider collider { get; internal set; }
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
            Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);

        // The nearest collider bounds on the ray; a ray starting inside bounds hits at distance 0.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            // Unity tests each collider's real shape rather than its world axis-aligned box, and
            // reports no hit on a collider that the ray starts inside.
            hitInfo = default;
            foreach (var c in Colliders(layerMask))
            {
                if (!Slab(c.bounds, ray, out var distance) || distance > maxDistance || hitInfo.collider && distance == maxDistance) continue;
                maxDistance = distance;
                hitInfo = new RaycastHit { point = ray.origin + ray.direction * distance, collider = c };
            }
            return hitInfo.collider;
        }

        // Bounds that only touch the sphere or box do not overlap it.
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Colliders(layerMask).Where(c => (Vector3.Min(Vector3.Max(position, c.bounds.min), c.bounds.max) - position).sqrMagnitude < radius * radius).ToArray();

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            // A rotated box is widened here to the axis-aligned box around its eight corners, so
            // colliders outside the oriented box can be returned, which Unity's oriented test
            // would not do.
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
        internal virtual Bounds LocalBounds => MeshBounds(this) ?? new Bounds(Vector3.zero, Vector3.zero);
        internal virtual bool HasShape => true;

        internal static Bounds? MeshBounds(Component c)
        {
            var filter = c.GetComponent<MeshFilter>();
            return filter && filter.sharedMesh ? filter.sharedMesh.bounds : (Bounds?)null;
        }
    }

    // Unset, the box fits the mesh beside it, else a unit box, as Unity's does.
    public class BoxCollider : Collider
    {
        private Vector3? _center, _size;

        public Vector3 center { set => _center = value; }
        public Vector3 size { set => _size = value; }

        internal override Bounds LocalBounds
        {
            get
            {
                var fitted = MeshBounds(this) ?? new Bounds(Vector3.zero, Vector3.one);
                return new Bounds(_center ?? fitted.center, _size ?? fitted.size);
            }
        }
    }

    public enum MeshColliderCookingOptions { None = 0 }

    // It takes the mesh of the MeshFilter beside it.
    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
        public MeshColliderCookingOptions cookingOptions { get; set; }
        internal override bool HasShape => MeshBounds(this).HasValue;
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// This stub starts with gravity off, unlike Unity's Rigidbody, which starts with
        /// useGravity true; neither flag has any effect here, since nothing simulates.
        /// </summary>
        public bool useGravity { get; set; }
        public bool isKinematic { get; set; }
    }

    public enum PrimitiveType { Cube = 3 }

    public partial class GameObject
    {
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "Cube", bounds = new Bounds(Vector3.zero, Vector3.one) };
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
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

    // One source each, as the game uses; applied on EngineHost.Tick, after Update.
    public sealed class ParentConstraint : Behaviour
    {
        private static readonly List<ParentConstraint> Live = new List<ParentConstraint>();
        private ConstraintSource _source;
        private Vector3 _translationOffset, _rotationOffset;

        static ParentConstraint() => EngineHost.Tick += ApplyAll;

        public ParentConstraint() => Live.Add(this);

        public bool constraintActive { get; set; }
        public Vector3 translationAtRest { get; set; }
        public Vector3 rotationAtRest { get; set; }

        public int AddSource(ConstraintSource source)
        {
            // A second call replaces the first source and still returns index 0, unlike Unity,
            // which appends each source and returns its new index.
            _source = source;
            return 0;
        }

        public ConstraintSource GetSource(int index) => _source;
        public void SetTranslationOffset(int index, Vector3 value) => _translationOffset = value;
        public void SetRotationOffset(int index, Vector3 value) => _rotationOffset = value;

        private static void ApplyAll()
        {
            Live.RemoveAll(c => !c);
            foreach (var c in Live)
                if (c.enabled && c.constraintActive && c.gameObject.activeInHierarchy) c.Apply();
        }

        private void Apply()
        {
            var source = _source.sourceTransform;
            if (!source)
            {
                transform.localPosition = translationAtRest;
                transform.localEulerAngles = rotationAtRest;
                return;
            }
            // The source weight is never read, so the full offset pose is set even when the weight
            // is below 1, unlike Unity, which blends the pose by the weights.
            transform.position = source.position + source.rotation * _translationOffset;
            transform.rotation = source.rotation * Quaternion.Euler(_rotationOffset);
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
            var handle = new AsyncOperationHandle<GameObject>();
            EngineHost.Later(() =>
            {
                GameObject clone = null;
                Exception error = null;
                try
                {
                    clone = Object.Instantiate(_prefab, position, rotation, parent);
                    clone.SetActive(true);
                }
                catch (Exception e)
                {
                    error = e;
                }
                handle.Complete(clone, error);
            });
            return handle;
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    // Unity's is a struct; callers subscribe to Completed before it completes.
    public sealed class AsyncOperationHandle<TObject>
    {
        private readonly TaskCompletionSource<TObject> _source = new TaskCompletionSource<TObject>();

        public AsyncOperationStatus Status { get; private set; }
        public TObject Result { get; private set; }
        public Task<TObject> Task => _source.Task;
        public event Action<AsyncOperationHandle<TObject>> Completed;

        internal void Complete(TObject result, Exception error)
        {
            Result = result;
            Status = error == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            if (error != null) Debug.LogException(error);
            Completed?.Invoke(this);
            _source.TrySetResult(result);
        }
    }
}
