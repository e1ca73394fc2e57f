/*
 * Shows localized workshop upload messages in the attached TextMeshPro text. The notification flag
 * chooses whether it follows notification messages or error messages. OnDestroy unsubscribes from
 * both events, and removing the one never joined has no effect.
 */
using Localization;
using TMPro;
using UnityEngine;

namespace Steam.Workshop
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class UploadMessageText : MonoBehaviour
    {
        [SerializeField] private bool notification;

        private void Awake()
        {
            if (notification)
                UploadMessagesManager.OnNewNotificationMessageSet += Show;
            else
                UploadMessagesManager.OnNewErrorMessageSet += Show;
        }

        private void Show(WorkshopMessagesFields message) => GetComponent<TextMeshProUGUI>().text = LanguageManager.GetText(message);

        private void OnDestroy()
        {
            UploadMessagesManager.OnNewNotificationMessageSet -= Show;
            UploadMessagesManager.OnNewErrorMessageSet -= Show;
        }
    }
}
