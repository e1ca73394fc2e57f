/*
 * Shows a localized blueprint message as a pop-up that plays an error sound, grows slightly past
 * full size, settles back, then fades out. Show fills the text and then runs HideMessage and
 * ShowMessage in that order. Each of these first completes any running tweens on the same targets,
 * so a new message restarts the animation cleanly instead of stacking on an older one.
 */
using Audio;
using DG.Tweening;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BluePrint
{
    public class BlueprintMessageLogger : MonoBehaviour
    {
        [SerializeField] private BlueprintLocalization localization;
        [SerializeField] private Image popUpMessage;
        [SerializeField] private TextMeshProUGUI text;
        private const float EXTRA_SCALE = 1.1f;
        private const float NORMAL_SCALE = 1f;
        private const float TWEEN_TIME = .25f;
        private const float EXTRA_SCALE_TIME = .1f;
        
        private const float OPACITY_TWEEN_TIME = .5f;
        private const float DELAY_BEFORE_OPACITY = 2f;
        public void Show(BlueprintMessage message)
        {
            text.text = localization.GetLocalizedText(message);
            HideMessage();
            ShowMessage();
        }

        private void HideMessage()
        {
            // Completing first makes any earlier scale tween jump to its end before the shrink to
            // zero starts.
            popUpMessage.transform.DOComplete();
            popUpMessage.transform.DOScale(0, TWEEN_TIME);
        }

        private void ShowMessage()
        {
            // Completing the fade tweens snaps them to transparent; the color reset below must
            // come after this or the old fade would overwrite it.
            popUpMessage.DOComplete();
            text.DOComplete();
            popUpMessage.color = Color.white;
            text.color = Color.white;
            AudioManager.instance.PlaySound(AudioClipType.BlueprintError);
            // Grows to 1.1 in 0.25 s, then settles to 1 in 0.1 s.
            popUpMessage.transform.DOScale(EXTRA_SCALE, TWEEN_TIME).OnComplete(() =>
            {
                popUpMessage.transform.DOScale(NORMAL_SCALE, EXTRA_SCALE_TIME);
            });
            
            var colorEnd = new Color(Color.white.r, Color.white.g, Color.white.b, 0);
            // Fade starts 2 s after the call and lasts 0.5 s, so the pop-up is fully transparent
            // about 2.5 s after Show.
            popUpMessage.DOColor(colorEnd, OPACITY_TWEEN_TIME).SetDelay(DELAY_BEFORE_OPACITY);
            text.DOColor(colorEnd, OPACITY_TWEEN_TIME).SetDelay(DELAY_BEFORE_OPACITY);
        }
    }
}
