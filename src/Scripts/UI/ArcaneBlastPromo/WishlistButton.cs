/*
 * Opens the link field's page in the Steam overlay when the button is clicked, and fades a canvas
 * group to half alpha while the pointer hovers and back to zero when it leaves.
 */
using DG.Tweening;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.ArcaneBlastPromo
{
    public class WishlistButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private string link = "https://store.steampowered.com/app/2628230/Arcane_Blast/";
        [SerializeField] private Button button;
        [SerializeField] private CanvasGroup canvasGroup;
        
        private const float TWEEN_TIME = .25f;
        private const float ACTIVE_ALPHA = .5f;

        private void Awake()
        {
            button.onClick.AddListener(OpenSteamPage);
        }

        private void OpenSteamPage()
        {
            // When SteamManager reports Steam as not initialized, the click does nothing and no
            // fallback opens the page.
            if (!SteamManager.Initialized) return;
            
            SteamFriends.ActivateGameOverlayToWebPage(link);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Completing the previous fade first keeps quick hover changes from overlapping, so
            // each fade starts from 0 or 0.5 and runs its full 0.25 s.
            canvasGroup.DOComplete();
            canvasGroup.DOFade(ACTIVE_ALPHA, TWEEN_TIME);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            canvasGroup.DOComplete();
            canvasGroup.DOFade(0, TWEEN_TIME);
        }
    }
}
