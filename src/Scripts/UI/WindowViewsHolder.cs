/*
 * Builds the window view menu at start: five items with ids 0 to LAST_WINDOW_VIEW_ID, laid out in
 * the same three-column grid as the wall and floor menus, with the view sized to fit them.
 */
using GeneralSystems;
using UnityEngine;

namespace UI
{
    public class WindowViewsHolder : MonoBehaviour
    {
        [SerializeField] private GameObject windowsViewsView;
        [SerializeField] private GameObject menuItemWindowView;
        
        private const int LAST_WINDOW_VIEW_ID = 4;

        private void Start()
        {
            InitializeView();
        }

        private void InitializeView()
        {
            // Ids start at 0, hence the + 1 to get the item count: 5 / 3 = 1.67 rounds up to 2
            // rows, a height of 280.
            float requiredHeight = Mathf.CeilToInt((LAST_WINDOW_VIEW_ID + 1)/ItemsSelection.ITEMS_IN_ROW) * ItemsSelection.ITEM_OFFSET;
            windowsViewsView.GetComponent<RectTransform>().sizeDelta = new Vector2(ItemsSelection.VIEW_WIDTH, requiredHeight);
            
            int currentRow = 0;
            int itemsInRow = 0;
            for (int i = 0; i <= LAST_WINDOW_VIEW_ID; i++)
            {
                GameObject newItem = ObjectPlacer.Instance.GetObject(menuItemWindowView, Vector3.zero, Vector3.zero,
                    windowsViewsView.transform);
                MenuItemWindowView itemScript = newItem.GetComponent<MenuItemWindowView>();
                Vector2 position = new Vector2(-ItemsSelection.ITEM_OFFSET + ItemsSelection.ITEM_OFFSET * itemsInRow, -currentRow * ItemsSelection.ITEM_OFFSET);
                // The id is passed to the item as an int, unlike the string numbers given to the
                // wall and floor items.
                itemScript.Initialize(i, position);
                itemsInRow++;
                if (itemsInRow == ItemsSelection.ITEMS_IN_ROW)
                {
                    itemsInRow = 0;
                    currentRow++;
                }
            }
        }
    }
}
