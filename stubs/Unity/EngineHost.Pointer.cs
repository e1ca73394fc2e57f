// Stand-in for Unity's EventSystem input module: the host delivers pointer events, typing and sliding to named UI objects.
using System;
using System.Linq;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        private static GameObject _hovered;

        public static bool Click(string name)
        {
            var go = PointerTarget(name);
            if (go == null) return false;
            // No raycast picks the target, and no pointer-up is sent, whereas Unity sends
            // OnPointerUp before OnPointerClick when the button is released.
            Send<IPointerDownHandler>(Handler<IPointerDownHandler>(go), (h, e) => h.OnPointerDown(e));
            Send<IPointerClickHandler>(Handler<IPointerClickHandler>(go), (h, e) => h.OnPointerClick(e));
            return true;
        }

        public static bool Hover(string name)
        {
            var go = PointerTarget(name);
            if (go == null) return false;
            if (go == _hovered) return true;
            if (_hovered) Send<IPointerExitHandler>(_hovered, (h, e) => h.OnPointerExit(e));
            _hovered = go;
            // Enter and exit reach only the object itself, whereas Unity also sends them up
            // through its parents.
            Send<IPointerEnterHandler>(go, (h, e) => h.OnPointerEnter(e));
            return true;
        }

        public static bool Type(string name, string text) => Use(name, (TMP_InputField field) =>
        {
            field.text = text;
            field.onEndEdit.Invoke(field.text);
        });

        public static bool Slide(string name, float value) =>
            Use(name, (Slider slider) => slider.value = value) || Use(name, (Scrollbar scrollbar) => scrollbar.value = value);

        private static bool Use<T>(string name, Action<T> action) where T : Selectable
        {
            var control = PointerTarget(name)?.GetComponent<T>();
            if (control == null) return false;
            if (control.IsActive() && control.IsInteractable()) Deliver(() => action(control));
            return true;
        }

        // IsPointerOverGameObject() is true from here until the frame's Tick.
        private static GameObject PointerTarget(string name)
        {
            var go = Find(name);
            if (go == null) return null;
            EventSystem.pointerOver = true;
            return go;
        }

        private static GameObject Handler<T>(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
                if (Receivers<T>(t.gameObject).Length > 0) return t.gameObject;
            return null;
        }

        private static T[] Receivers<T>(GameObject go) =>
            go.GetComponents<Component>().Where(c => !(c is Behaviour b) || b.isActiveAndEnabled).OfType<T>().ToArray();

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
