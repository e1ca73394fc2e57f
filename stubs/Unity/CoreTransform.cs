// Stand-in for Unity's Transform and RectTransform: hierarchy and local/world position, rotation and scale.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal List<Transform> _children = new List<Transform>();
        private Quaternion _localRotation = Quaternion.identity;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = Normalize(value); }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent is null ? _localRotation : _parent.rotation * _localRotation;
            set => localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// This is private here, whereas Unity's lossyScale is public.
        /// </summary>
        private Vector3 lossyScale => _parent is null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 point)
        {
            var p = _localRotation * Vector3.Scale(point, localScale) + localPosition;
            return _parent is null ? p : _parent.TransformPoint(p);
        }

        /// <summary>
        /// This is private here, whereas Unity's InverseTransformPoint is public.
        /// </summary>
        private Vector3 InverseTransformPoint(Vector3 point)
        {
            var p = Quaternion.Inverse(_localRotation) * ((_parent is null ? point : _parent.InverseTransformPoint(point)) - localPosition);
            return Vector3.Scale(p, Inverse(localScale));
        }

        private static Quaternion Normalize(Quaternion q)
        {
            var m = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return m < 1E-06f ? Quaternion.identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }

        private static Vector3 Inverse(Vector3 s) => new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self) localRotation = _localRotation * q;
            else rotation = q * rotation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation = _localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);

        public void SetLocalPositionAndRotation(Vector3 localPosition, Quaternion localRotation)
        {
            this.localPosition = localPosition;
            this.localRotation = localRotation;
        }

        public Transform parent { get => _parent; set => SetParent(value); }
        public int childCount => _children.Count;
        public bool IsChildOf(Transform parent) => this == parent || (_parent is object && _parent.IsChildOf(parent));
        public Transform GetChild(int index) => _children[index];
        /// <summary>
        /// Only direct children are matched, by exact name, whereas Unity's Find also follows paths
        /// split by '/'.
        /// </summary>
        public Transform Find(string n) => _children.Find(c => c.name == n);

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (p is object && p._destroyed) p = null;
            if (p == _parent || p == this) return;
            var wasActive = gameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            var rot = rotation;
            Attach(p);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScale = p is null ? scale : Vector3.Scale(scale, Inverse(p.lossyScale));
            }
            if (gameObject.activeInHierarchy != wasActive) gameObject.Propagate(!wasActive);
        }

        internal void Attach(Transform p)
        {
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
        }

        internal void ReplaceWith(Transform t)
        {
            t._go = _go;
            t.localPosition = localPosition;
            t._localRotation = _localRotation;
            t.localScale = localScale;
            t._children = _children;
            foreach (var child in _children) child._parent = t;
            t.Attach(_parent);
            Attach(null);
            _go._components[_go._components.IndexOf(this)] = t;
            _go._transform = t;
            _destroyed = true;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        /// <summary>
        /// This maps straight onto localPosition and ignores anchors and pivot, which Unity's
        /// anchoredPosition takes into account.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }
}
