/*
 * Shows a promo window when asked, and on a close click shrinks this component's own object to
 * zero scale over a quarter second, then deactivates it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UI.ArcaneBlastPromo
{
    public class ArcaneBlastPromoUI : MonoBehaviour
    {
        [SerializeField] private Button closeButton;
        [SerializeField] private GameObject promoWindow;

        private const float TWEEN_TIME = .25f;
        
        public bool promoShown;
        
        private void Awake()
        {
            closeButton.onClick.AddListener(CloseUI);
        }

        public void ShowWindow() => promoWindow.SetActive(true);

        private void CloseUI()
        {
            // This tweens this object's transform, not promoWindow, and leaves its scale at zero
            // after closing.
            transform.DOScale(Vector3.zero, TWEEN_TIME).OnComplete(() => gameObject.SetActive(false));
        }
    }
}
