/*
 * Lays out workshop wall materials as a grid of menu items inside a scrolling view. Each
 * AddMaterial call stores the data, resizes the view height and creates one item through
 * ObjectPlacer. _itemsInRow and _rowCount act as the cursor for the next slot.
 */
using System.Collections.Generic;
using GeneralSystems;
using RoomCustomization;
using UI;
using UnityEngine;

namespace Steam.Workshop
{
    public class WorkshopWallsHolder : MonoBehaviour
    {
        public static WorkshopWallsHolder instance;

        [SerializeField] private GameObject wallView, menuItemWall;
        
        private List<WallMaterialsData> _items = new List<WallMaterialsData>();

        private int _itemsInRow, _rowCount;
        
        private void Awake()
        {
            instance = this;
        }

        public void AddMaterial(WallMaterialsData data)
        {
            _items.Add(data);
            
            var calculatedHeight = Mathf.CeilToInt(_items.Count / ItemsSelection.ITEMS_IN_ROW) * ItemsSelection.ITEM_OFFSET;

            wallView.GetComponent<RectTransform>().sizeDelta = new Vector2(ItemsSelection.VIEW_WIDTH, calculatedHeight);
            
            CreateItem(data);
        }

        private void CreateItem(WallMaterialsData data)
        {
            var item = ObjectPlacer.Instance.GetObject(menuItemWall, Vector3.zero, Vector3.zero, wallView.transform);
            // Columns start at -ITEM_OFFSET and step right by one offset, and rows step down by
            // one offset. The third item of the second row lands at (ITEM_OFFSET, -ITEM_OFFSET).
            item.GetComponent<MenuItemWall>().Initialize(data.materialID, new Vector2(-ItemsSelection.ITEM_OFFSET + ItemsSelection.ITEM_OFFSET * _itemsInRow, -_rowCount * ItemsSelection.ITEM_OFFSET));
            _itemsInRow++;

            // A full row resets the column and moves the cursor down one row.
            if (_itemsInRow != ItemsSelection.ITEMS_IN_ROW) return;
            
            _itemsInRow = 0;
            _rowCount++;
        }
    }
}
