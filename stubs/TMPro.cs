// Stand-in for TextMeshPro (TMPro): text components and the input field; nothing draws.
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        private string _text = "";

        public string text { get => _text; set => _text = value ?? ""; }

        internal override void OnCloned(UnityEngine.Component source) => onEndEdit = new SubmitEvent();
    }
}
