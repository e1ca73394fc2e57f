// Stand-in for Unity's player loop: fixed-step frames, script messages, coroutines, the main-thread SynchronizationContext, deferred Destroy and host-fed input.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>
        /// Each frame advances game time by exactly this much however long it really takes, unlike
        /// Unity's variable frame time.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<Object> PendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();
        private static List<(KeyCode key, bool down)> _keys = new List<(KeyCode, bool)>(), _keysAfter = new List<(KeyCode, bool)>();
        private const float MOUSE_SENSITIVITY = 0.1f;
        private static Vector2 _scroll, _delta;
        private static LoopContext _context = new LoopContext();
        private static string _dataPath, _persistentDataPath;
        private static List<Action> _later = new List<Action>();

        public static event Action Tick;
        public static event Action Resetting;
        public static bool QuitRequested { get; internal set; }

        public static string DataPath { get => Folder(_dataPath, "Data"); set => _dataPath = value; }
        public static string PersistentDataPath { get => Folder(_persistentDataPath, "PersistentData"); set => _persistentDataPath = value; }

        private static string Folder(string path, string name) => Directory.CreateDirectory(path ?? Path.Combine(AppContext.BaseDirectory, name)).FullName;

        public static void Step(int frames = 1)
        {
            for (var i = 0; i < frames; i++)
            {
                EnsureContext();
                Time._time += FrameTime;
                UpdateInput();
                foreach (var mb in Behaviours.ToArray()) if (mb.Runs && !mb._started) { mb._started = true; Send(mb, "Start"); }
                // No FixedUpdate or physics step runs in this loop, unlike Unity's.
                foreach (var mb in Behaviours.ToArray()) if (mb.Runs && mb._started) Send(mb, "Update");
                Raise(Tick);
                var due = _later;
                _later = new List<Action>();
                foreach (var run in due) Raise(run);
                EventSystem.pointerOver = false;
                foreach (var mb in Behaviours.ToArray()) if (mb.Runs && mb._started) Send(mb, "LateUpdate");
                // Coroutines waiting on null or WaitForSeconds resume here, after LateUpdate,
                // whereas Unity resumes them after Update and before LateUpdate.
                RunCoroutines(false);
                _context.Run();
                RunCoroutines(true);
                for (var n = 0; n < PendingDestroy.Count; n++) DestroyNow(PendingDestroy[n]);
                PendingDestroy.Clear();
                Thread.Sleep(1);
            }
        }

        public static void Wait(float seconds)
        {
            var end = Time._time + seconds - FrameTime / 2;
            while (Time._time < end) Step();
        }

        public static void Reset()
        {
            EnsureContext();
            foreach (var go in Objects.ToArray()) if (go.transform._parent is null) DestroyNow(go);
            foreach (var go in Objects.ToArray()) DestroyNow(go);
            Objects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            PendingDestroy.Clear();
            _keys.Clear();
            _keysAfter.Clear();
            foreach (var keys in new[] { Input.Held, Input.Down, Input.Up }) keys.Clear();
            Input.mouseScrollDelta = Input.Delta = _scroll = _delta = Vector2.zero;
            Input.mousePosition = Vector3.zero;
            EventSystem.pointerOver = false;
            _hovered = null;
            _later.Clear();
            QueuedFile = null;
            Time._time = 0;
            Screen.Unload();
            QualitySettings.vSyncCount = 1;
            PlayerPrefs.Unload();
            _context = new LoopContext();
            SynchronizationContext.SetSynchronizationContext(_context);
            Raise(Resetting);
            QuitRequested = false;
        }

        public static IEnumerable<GameObject> AllObjects() => Objects.ToArray();
        public static GameObject Find(string name) => Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        public static void PressKey(KeyCode key)
        {
            HoldKey(key);
            _keysAfter.Add((key, false));
        }

        public static void HoldKey(KeyCode key) => _keys.Add((key, true));
        public static void ReleaseKey(KeyCode key) => _keys.Add((key, false));
        public static void PressMouseButton(int button) => PressKey(KeyCode.Mouse0 + button);
        public static void HoldMouseButton(int button) => HoldKey(KeyCode.Mouse0 + button);
        public static void ReleaseMouseButton(int button) => ReleaseKey(KeyCode.Mouse0 + button);
        public static void Scroll(float dy) => _scroll.y += dy;

        internal static string QueuedFile { get; private set; }

        public static void QueueFile(string path) => QueuedFile = path;

        // Runs an action in the next frame, as background work's results reach Unity's main thread.
        internal static void Later(Action action) => _later.Add(action);

        // The axes "Mouse X" and "Mouse Y" read the pointer's move in the next frame, at Unity's default sensitivity.
        public static void SetMouse(float x, float y)
        {
            _delta += new Vector2(x - Input.mousePosition.x, y - Input.mousePosition.y) * MOUSE_SENSITIVITY;
            Input.mousePosition = new Vector3(x, y, 0);
        }

        private static void UpdateInput()
        {
            Input.Down.Clear();
            Input.Up.Clear();
            foreach (var (key, down) in _keys)
            {
                if (down && Input.Held.Add(key)) Input.Down.Add(key);
                if (!down && Input.Held.Remove(key)) Input.Up.Add(key);
            }
            _keys.Clear();
            (_keys, _keysAfter) = (_keysAfter, _keys);
            Input.mouseScrollDelta = _scroll;
            Input.Delta = _delta;
            _scroll = _delta = Vector2.zero;
        }

        internal static void EnsureContext()
        {
            if (SynchronizationContext.Current != _context) SynchronizationContext.SetSynchronizationContext(_context);
        }

        private static void Raise(Action handlers)
        {
            if (handlers == null) return;
            foreach (Action h in handlers.GetInvocationList())
            {
                try { h(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Send(object target, string message)
        {
            var key = (target.GetType(), message);
            if (!Messages.TryGetValue(key, out var method))
            {
                for (var t = key.Item1; method == null && t != null; t = t.BaseType)
                    method = t.GetMethod(message, Object.Declared, null, System.Type.EmptyTypes, null);
                Messages[key] = method;
            }
            if (method == null) return;
            EnsureContext();
            try
            {
                if (method.Invoke(target, null) is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { Owner = owner };
            co.Stack.Push(routine);
            // Listed after its first step, so that waits resume in the order they were yielded.
            Advance(co);
            Coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in Coroutines) if (co.Owner == owner) co.Done = true;
        }

        private static void Advance(Coroutine co)
        {
            while (!co.Done)
            {
                var top = co.Stack.Peek();
                try
                {
                    if (!top.MoveNext()) { co.Stack.Pop(); co.Done = co.Stack.Count == 0; continue; }
                }
                catch (Exception e) { Debug.LogException(e); co.Done = true; return; }
                if (top.Current is IEnumerator nested) { co.Stack.Push(nested); continue; }
                // A later frame, and not before a WaitForSeconds has passed.
                co.Wait = top.Current;
                co.ResumeAt = Time._time + Math.Max(co.Wait is WaitForSeconds w ? w.Seconds : 0, FrameTime) - 1e-6;
                return;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in Coroutines.ToArray())
            {
                if (!co.Owner || !co.Owner.gameObject.activeInHierarchy) co.Done = true;
                if (co.Done) continue;
                if (co.Wait is WaitForEndOfFrame ? endOfFrame : !endOfFrame && Time._time >= co.ResumeAt) Advance(co);
            }
            Coroutines.RemoveAll(c => c.Done);
        }

        private static void DestroyNow(Object o)
        {
            if (o._destroyed) return;
            if (o is GameObject go)
            {
                go.transform.Attach(null);
                DestroyTree(go);
                return;
            }
            if (o is MonoBehaviour mb) Retire(mb);
            if (o is Component c) c.gameObject._components.Remove(c);
            o._destroyed = true;
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb) Retire(mb);
                c._destroyed = true;
            }
            foreach (var child in go.transform._children.ToArray()) DestroyTree(child.gameObject);
            go._destroyed = true;
            Objects.Remove(go);
        }

        private static void Retire(MonoBehaviour mb)
        {
            mb.Disable();
            if (mb._awoken) Send(mb, "OnDestroy");
            StopCoroutines(mb);
            Behaviours.Remove(mb);
        }

        private sealed class LoopContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<Action> _queue = new ConcurrentQueue<Action>();

            public override void Post(SendOrPostCallback d, object state) => _queue.Enqueue(() => d(state));

            public void Run()
            {
                for (var n = _queue.Count; n > 0 && _queue.TryDequeue(out var work); n--)
                {
                    try { work(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
