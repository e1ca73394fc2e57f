/*
 * Shows each message from TwitterUIManager.OnNewMessageSet as localized text in the attached
 * TextMeshPro component, and unsubscribes on destroy.
 */
using Localization;
using TMPro;
using UnityEngine;

namespace TwitterAPI
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TwitterMessageText : MonoBehaviour
    {
        private void Awake()
        {
            TwitterUIManager.OnNewMessageSet += Show;
        }

        private void Show(InformationalMessagesFields message) => GetComponent<TextMeshProUGUI>().text = LanguageManager.GetText(message);

        private void OnDestroy()
        {
            TwitterUIManager.OnNewMessageSet -= Show;
        }
    }
}
