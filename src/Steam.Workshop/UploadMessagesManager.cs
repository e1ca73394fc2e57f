/*
 * Shows error and notification popups by fading CanvasGroups. Each Show method first raises its
 * event with the message field for listeners. It then kills running tweens on that group, fades it
 * in over 0.25 s, and starts a fade-out that begins after a 2 s delay.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Steam.Workshop
{
    public class UploadMessagesManager : MonoBehaviour
    {
        public static UploadMessagesManager instance;
        public static event Action<Localization.WorkshopMessagesFields> OnNewErrorMessageSet;
        public static event Action<Localization.WorkshopMessagesFields> OnNewNotificationMessageSet;
        
        [SerializeField] private CanvasGroup errorCanvasGroup, notificationCanvasGroup;
        private const float ACTIVE_ALPHA = 1f;
        private const float TWEEN_TIME = .25f;
        private const float HIDE_DELAY = 2f;

        private void Awake()
        {
            instance = this;
        }

        public void ShowErrorMessage(Localization.WorkshopMessagesFields errorMessage)
        {
            OnNewErrorMessageSet?.Invoke(errorMessage);
            // Killing the pending hide restarts the timing, so a message that arrives while
            // another is showing stays visible for the full delay.
            errorCanvasGroup.DOKill();
            ShowMessage(errorCanvasGroup);
        }

        public void ShowNotificationMessage(Localization.WorkshopMessagesFields notificationMessage)
        {
            OnNewNotificationMessageSet?.Invoke(notificationMessage);
            notificationCanvasGroup.DOKill();
            ShowMessage(notificationCanvasGroup);
        }

        private void ShowMessage(CanvasGroup canvasGroup)
        {
            canvasGroup.DOFade(ACTIVE_ALPHA, TWEEN_TIME)
                .OnComplete(() => HideMessage(canvasGroup));
        }
        
        private void HideMessage(CanvasGroup canvasGroup)
        {
            // The fade-out waits HIDE_DELAY seconds before it starts, so each message is fully
            // visible for about 2 s.
            canvasGroup.DOFade(0, TWEEN_TIME).SetDelay(HIDE_DELAY);
        }
    }
}
