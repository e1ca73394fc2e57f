/*
 * Makes the attached button open a web page in the Steam overlay. The click listener is added only
 * when the Steam manager reports that it is initialized; otherwise the button does nothing.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof(Button))]
    public class SteamOverlayButton : MonoBehaviour
    {
        [SerializeField]
        private string link = "https://store.steampowered.com/app/2628230/Arcane_Blast/";

        private Button _button;

        private void Start()
        {
            if (!SteamManager.Initialized) return;

            _button = GetComponent<Button>();
            _button.onClick.AddListener(OpenSteamPage);
        }

        private void OpenSteamPage()
        {
            SteamFriends.ActivateGameOverlayToWebPage(link);
        }

    }
}
