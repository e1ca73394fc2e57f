// Stand-in for Unity's EventSystem input module: the host delivers pointer events, typing and sliding to named UI objects.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        private static readonly List<GameObject> Hovered = new List<GameObject>();
        private static bool _pointerHooked;

        public static bool Click(string name)
        {
            var go = PointerTarget(name);
            if (go == null) return false;
            Send<IPointerDownHandler>(Handler<IPointerDownHandler>(go), (h, e) => h.OnPointerDown(e));
            Send<IPointerClickHandler>(Handler<IPointerClickHandler>(go), (h, e) => h.OnPointerClick(e));
            return true;
        }

        public static bool PointerDown(string name)
        {
            var go = PointerTarget(name);
            if (go == null) return false;
            Send<IPointerDownHandler>(Handler<IPointerDownHandler>(go), (h, e) => h.OnPointerDown(e));
            return true;
        }

        public static bool Hover(string name)
        {
            var go = PointerTarget(name);
            if (go == null) return false;
            if (Hovered.Count == 1 && Hovered[0] == go) return true;
            PointerExitAll();
            return Enter(go);
        }

        public static bool PointerEnter(string name)
        {
            var go = PointerTarget(name);
            return go != null && (Hovered.Contains(go) || Enter(go));
        }

        public static void PointerExitAll()
        {
            var left = Hovered.ToArray();
            Hovered.Clear();
            foreach (var go in left)
                if (go) Send<IPointerExitHandler>(go, (h, e) => h.OnPointerExit(e));
        }

        public static bool Type(string name, string text)
        {
            var field = PointerTarget(name)?.GetComponent<TMP_InputField>();
            if (field == null) return false;
            if (!field.IsActive() || !field.IsInteractable()) return true;
            Deliver(() =>
            {
                field.text = text;
                field.onEndEdit.Invoke(field.text);
            });
            return true;
        }

        public static bool Slide(string name, float value)
        {
            var go = PointerTarget(name);
            if (go == null) return false;
            Selectable control = go.GetComponent<Slider>();
            if (control == null) control = go.GetComponent<Scrollbar>();
            if (control == null) return false;
            if (!control.IsActive() || !control.IsInteractable()) return true;
            Deliver(() =>
            {
                if (control is Slider slider) slider.value = value;
                else ((Scrollbar)control).value = value;
            });
            return true;
        }

        private static bool Enter(GameObject go)
        {
            Hovered.Add(go);
            Send<IPointerEnterHandler>(go, (h, e) => h.OnPointerEnter(e));
            return true;
        }

        private static GameObject PointerTarget(string name)
        {
            if (!_pointerHooked)
            {
                _pointerHooked = true;
                Tick += () => EventSystem.pointerOver = false;
                Resetting += () => { Hovered.Clear(); EventSystem.pointerOver = false; };
            }
            var go = Find(name);
            if (go == null) return null;
            EventSystem.pointerOver = true;
            return go;
        }

        private static GameObject Handler<T>(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
                if (Receivers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        private static List<T> Receivers<T>(GameObject go)
        {
            var list = new List<T>();
            foreach (var c in go.GetComponents<Component>())
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) list.Add(h);
            return list;
        }

        private static void Send<T>(GameObject go, Action<T, PointerEventData> call)
        {
            if (go == null) return;
            var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
            foreach (var h in Receivers<T>(go)) Deliver(() => call(h, data));
        }

        private static void Deliver(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
