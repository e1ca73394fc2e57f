/*
 * Sets up one furniture button at the given position with the object's icon. A click starts hover
 * placement of that object type and plays a click sound. Items needing a DLC the user lacks get a
 * disabled button and a lock marker, and new or updated items show their own markers.
 */
using Audio;
using GeneralSystems;
using Placing;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class MenuItemFurniture : MonoBehaviour
    {
        [SerializeField] private GameObject newIcon;
        [SerializeField] private GameObject updatedIcon;
        [SerializeField] private GameObject lockIcon;
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private Button itemButton;
        [SerializeField] private Image icon;

        public void Initialize(string type, Vector2 position)
        {
            rectTransform.anchoredPosition = position;
            itemButton.onClick.AddListener(() =>
            {
                PlacingObjects.instance.SetHoveringObjectFromButton(type);
            });
            icon.sprite = Storage.GetObjectIcon(type);
            itemButton.onClick.AddListener(() =>
            {
                AudioManager.instance.PlaySound(AudioClipType.Click);
            });

            // Disabling the Button component stops clicks, so neither listener added above runs
            // for a locked item.
            if (Storage.GetObjectRequireDlc(type) && !SteamApps.BIsDlcInstalled(Storage.GetObjectDlcAppID(type)))
            {
                itemButton.enabled = false;
                lockIcon.SetActive(true);
            }

            if (Storage.GetItemIsNew(type))
                newIcon.SetActive(true);
            if (Storage.GetItemIsUpdated(type))
                updatedIcon.SetActive(true);
        }
    }
}
