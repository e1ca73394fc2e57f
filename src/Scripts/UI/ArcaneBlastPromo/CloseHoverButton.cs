/*
 * Works as a hover fade for the first TextMeshProUGUI found under this object, tweening it to
 * white on enter and back to its starting color on exit, each over 0.25 s.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.ArcaneBlastPromo
{
    /// <summary>
    /// Handles fading the close button text to white when hovering over it
    /// </summary>
    public class CloseHoverButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private const float TWEEN_TIME = .25f;
        
        private TextMeshProUGUI _text;
        private Color _baseColor;
        
        private void Awake()
        {
            _text = GetComponentInChildren<TextMeshProUGUI>();
            // The color is read in Awake, before any hover tween runs, so exit always returns to
            // the color set in the scene.
            _baseColor = _text.color;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // An unfinished fade is snapped to its end value before the new fade starts, so fast
            // enter/exit moves never run two color tweens at once.
            _text.DOComplete();
            _text.DOColor(Color.white, TWEEN_TIME);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _text.DOComplete();
            _text.DOColor(_baseColor, TWEEN_TIME);
        }
    }
}
