using Localization;
using UnityEngine;

namespace TwitterAPI
{
    [RequireComponent(typeof(LocalizedText))]
    public class TwitterMessageText : MonoBehaviour
    {
        private void Awake()
        {
            TwitterUIManager.OnNewMessageSet += Show;
        }

        private void Show(InformationalMessagesFields message) => GetComponent<LocalizedText>().Show(message);

        private void OnDestroy()
        {
            TwitterUIManager.OnNewMessageSet -= Show;
        }
    }
}
