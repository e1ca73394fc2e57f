/*
 * Sets up one floor-material button in a menu. It is placed at the given anchored position and
 * shows the material's icon. A click applies that material to the floor and plays a click sound.
 */
using Audio;
using GeneralSystems;
using RoomCustomization;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class MenuItemFloor : MonoBehaviour
    {
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private Button itemButton;
        [SerializeField] private Image icon;
        [SerializeField] private GameObject newIcon;

        public void Initialize(string id, Vector2 position)
        {
            rectTransform.anchoredPosition = position;
            itemButton.onClick.AddListener(() =>
            {
                FloorPainting.instance.SetNewMaterial(id);
            });
            icon.sprite = Storage.GetFloorMaterialIcon(id);
            itemButton.onClick.AddListener(() =>
            {
                AudioManager.instance.PlaySound(AudioClipType.Click);
            });

            // The marker is only switched on here and never off, so its default state comes from
            // the prefab.
            if (Storage.GetFloorMaterialIsNew(id))
                newIcon.SetActive(true);
        }
    }
}
