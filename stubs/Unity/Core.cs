// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject, coroutine types, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        [NonSerialized] internal bool _destroyed;
        private string _name = "";

        public string name
        {
            get => this is Component c ? c.gameObject?.name : _name;
            set { if (this is Component c) c.gameObject.name = value; else _name = value; }
        }

        public static bool operator ==(Object a, Object b) => !a ? !b : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o._destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : other is null && _destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public static void Destroy(Object obj) { if (obj) EngineHost.PendingDestroy.Add(obj); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, null, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, position, rotation);

        private static Object Clone(Object original, Transform parent, Vector3? position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var source = original as GameObject ?? ((Component)original).gameObject;
            var go = CloneTree(source, map);
            foreach (var pair in map)
            {
                if (pair.Value is GameObject g) EngineHost.Objects.Add(g);
                else CopyFields(pair.Key, pair.Value, map);
                if (pair.Value is MonoBehaviour mb) EngineHost.Behaviours.Add(mb);
            }
            go.name = source.name + "(Clone)";
            go.transform.Attach(parent);
            if (position.HasValue)
            {
                go.transform.position = position.Value;
                go.transform.rotation = rotation;
            }
            foreach (var pair in map) if (pair.Value is Component c) c.OnCloned((Component)pair.Key);
            if (go.activeInHierarchy) go.Propagate(true);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source);
            map[source] = go;
            foreach (var c in source._components)
            {
                var copy = map[c] = go.Create(c.GetType());
                if (copy is Transform t) go._transform = t;
            }
            foreach (var child in source.transform._children) CloneTree(child.gameObject, map).transform.Attach(go.transform);
            return go;
        }

        internal const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Stand-in fields are copied whole; the game's only where Unity serializes them.
        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (var type = source.GetType(); type != typeof(object); type = type.BaseType)
                foreach (var f in type.GetFields(Declared))
                    if (type.Assembly == typeof(Object).Assembly ? !f.IsDefined(typeof(NonSerializedAttribute)) : IsSerialized(f))
                        f.SetValue(target, CloneValue(f.GetValue(source), map));
        }

        /// <summary>
        /// Only visibility and attributes decide here, not the field's type, so a public Dictionary
        /// or delegate field is carried into the clone, which Unity's serializer leaves at its
        /// default.
        /// </summary>
        internal static bool IsSerialized(FieldInfo f) =>
            (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute));

        private static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            // Lists and arrays are copied one level deep with Object references remapped; any
            // other reference, such as a [Serializable] class instance, ends up shared by original
            // and clone, where Unity gives the clone its own copy.
            if (!(value is IList list) || !(value is Array || value.GetType().IsGenericType)) return value;
            var copy = value is Array a ? (IList)a.Clone() : (IList)Activator.CreateInstance(value.GetType(), list);
            for (var i = 0; i < copy.Count; i++) copy[i] = CloneValue(copy[i], map);
            return copy;
        }
    }

    public partial class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        private bool _active = true;
        /// <summary>
        /// Any number is stored here; Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _transform = (Transform)Create(typeof(Transform));
            EngineHost.EnsureContext();
            EngineHost.Objects.Add(this);
            foreach (var type in components) AddComponent(type);
        }

        internal GameObject(GameObject source)
        {
            name = source.name;
            _active = source._active;
            layer = source.layer;
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && !_destroyed && (_transform._parent is null || _transform._parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_active == value || _destroyed) return;
            var was = activeInHierarchy;
            _active = value;
            if (activeInHierarchy != was) Propagate(!was);
        }

        internal void Propagate(bool active)
        {
            if (activeInHierarchy != active) return;
            foreach (var c in _components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb._destroyed) continue;
                if (active) mb.Activate();
                else { mb.Disable(); EngineHost.StopCoroutines(mb); }
            }
            foreach (var child in _transform._children.ToArray()) if (child.gameObject._active) child.gameObject.Propagate(active);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(_transform is RectTransform)) _transform.ReplaceWith(new RectTransform());
                return _transform;
            }
            EngineHost.EnsureContext();
            var c = Create(type);
            if (c is MonoBehaviour mb)
            {
                EngineHost.Behaviours.Add(mb);
                if (activeInHierarchy) mb.Activate();
            }
            return c;
        }

        internal Component Create(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c._go = this;
            _components.Add(c);
            return c;
        }

        public Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return new T[0];
            var inChildren = _transform._children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive));
            return _components.OfType<T>().Concat(inChildren).ToArray();
        }
    }

    public partial class Component : Object
    {
        [NonSerialized] internal GameObject _go;
        public GameObject gameObject => _go;
        public Transform transform => _go?._transform;
        internal virtual void OnCloned(Component source) { }
        public T GetComponent<T>() => _go.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => _go.TryGetComponent(out component);
        public T GetComponentInChildren<T>(bool includeInactive = false) => _go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t._parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.TryGetComponent(out T c)) return c;
            return default;
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!(this is MonoBehaviour mb) || !mb._awoken) return;
                if (value) mb.Activate();
                else mb.Disable();
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _awoken, _started, _enableSent;

        internal bool Runs => _awoken && !_destroyed && enabled && gameObject.activeInHierarchy;

        internal void Activate()
        {
            if (!_awoken) { _awoken = true; EngineHost.Send(this, "Awake"); }
            if (!enabled || _enableSent || _destroyed || !gameObject.activeInHierarchy) return;
            _enableSent = true;
            EngineHost.Send(this, "OnEnable");
        }

        internal void Disable()
        {
            if (!_enableSent) return;
            _enableSent = false;
            EngineHost.Send(this, "OnDisable");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (gameObject.activeInHierarchy) return EngineHost.StartCoroutine(this, routine);
            Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
            return null;
        }

        public void StopAllCoroutines() => EngineHost.StopCoroutines(this);
        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable is sent here, while Unity's CreateInstance calls both on the new
        /// object.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public sealed class WaitForSeconds
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    public sealed class WaitForEndOfFrame { }

    public sealed class Coroutine
    {
        internal MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Wait;
        internal double ResumeAt;
        internal bool Done;
    }

    public sealed class SerializeField : Attribute { }
    public sealed class SpaceAttribute : Attribute { }
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    /// <summary>
    /// One required type here; Unity's attribute also takes two or three.
    /// </summary>
    public sealed class RequireComponent : Attribute
    {
        public readonly Type m_Type0;
        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
    }
}
