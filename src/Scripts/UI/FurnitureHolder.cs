using System.Collections.Generic;
using GeneralSystems;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Fills each shop tab's view with one menu item per furniture entry, laid out in a grid of
    /// ITEMS_IN_ROW columns.
    /// </summary>
    public class FurnitureHolder : MonoBehaviour
    {
        public static FurnitureHolder instance;

        [SerializeField] private List<string> tabs = new List<string>();
        [SerializeField] private List<GameObject> views = new List<GameObject>();
        [SerializeField] private GameObject menuItemFurniture;

        private readonly Dictionary<GameObject, int> _itemsCount = new Dictionary<GameObject, int>();

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            foreach (var data in Storage.Furniture)
            {
                AddItem(data);
            }
        }

        public void AddItem(FurnitureData data)
        {
            // tabs and views are parallel lists. A tab name that is not in tabs gives index -1,
            // and views[-1] throws.
            var view = views[tabs.IndexOf(data.tab)];
            _itemsCount.TryGetValue(view, out var count);
            // count is this item's zero-based slot in its view. A view seen for the first time
            // starts at 0.
            _itemsCount[view] = count + 1;

            var item = ObjectPlacer.Instance.GetObject(menuItemFurniture, Vector3.zero, Vector3.zero, view.transform);
            item.name = data.type + "Item";
            // The column is count % ITEMS_IN_ROW, with the first column at -ITEM_OFFSET. Each
            // completed row moves the item down by one ITEM_OFFSET.
            var position = new Vector2(-ItemsSelection.ITEM_OFFSET + ItemsSelection.ITEM_OFFSET * (count % ItemsSelection.ITEMS_IN_ROW), -Mathf.FloorToInt(count / ItemsSelection.ITEMS_IN_ROW) * ItemsSelection.ITEM_OFFSET);
            item.GetComponent<MenuItemFurniture>().Initialize(data.type, position);

            var requiredHeight = Mathf.CeilToInt((count + 1) / ItemsSelection.ITEMS_IN_ROW) * ItemsSelection.ITEM_OFFSET;
            view.GetComponent<RectTransform>().sizeDelta = new Vector2(ItemsSelection.VIEW_WIDTH, requiredHeight);
        }
    }
}
