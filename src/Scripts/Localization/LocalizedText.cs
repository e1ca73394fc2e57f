using System;
using TMPro;
using UnityEngine;

namespace Localization
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class LocalizedText : MonoBehaviour
    {
        private Enum _message;

        private void Awake()
        {
            LanguageManager.OnLanguageChanged += Refresh;
        }

        public void Show(Enum message)
        {
            _message = message;
            Refresh(LanguageManager.CurrentLanguage);
        }

        private void Refresh(Language language)
        {
            if (_message != null)
                GetComponent<TextMeshProUGUI>().text = LanguageManager.GetText(_message);
        }

        private void OnDestroy()
        {
            LanguageManager.OnLanguageChanged -= Refresh;
        }
    }
}
