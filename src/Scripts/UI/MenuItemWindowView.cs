/*
 * Sets up one window-view button at the given position with the view's icon. A click plays a click
 * sound and changes the window view by passing a WindowViewCommand for that id to CommandInvoker,
 * rather than changing the view directly. Unlike the other menu items, it has no marker for new
 * entries.
 */
using GeneralSystems;
using GeneralSystems.Commands;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class MenuItemWindowView : MonoBehaviour
    {
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private Button itemButton;
        [SerializeField] private Image icon;
        
        public void Initialize(int id, Vector2 position)
        {
            rectTransform.anchoredPosition = position;
            itemButton.onClick.AddListener(() =>
            {
                ChangeWindowView(id);
            });
            icon.sprite = Storage.GetViewIcon(id);
            itemButton.onClick.AddListener(() =>
            {
                Audio.AudioManager.instance.PlaySound(Audio.AudioClipType.Click);
            });
        }

        private void ChangeWindowView(int id)
        {
            CommandInvoker.ExecuteCommand(new WindowViewCommand(id), true);
        }
    }
}
