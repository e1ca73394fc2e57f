/*
 * Lays out workshop floor materials as a grid of menu items inside a scrolling view. Each
 * AddMaterial call records the data, resizes the view's height and creates one item through
 * ObjectPlacer. _itemsInRow and _rowCount act as a cursor that moves to the next grid slot after
 * every item.
 */
using System.Collections.Generic;
using GeneralSystems;
using RoomCustomization;
using UI;
using UnityEngine;

namespace Steam.Workshop
{
    public class WorkshopFloorsHolder : MonoBehaviour
    {
        public static WorkshopFloorsHolder instance;

        [SerializeField] private GameObject floorView, menuItemFloor;
        
        private List<FloorMaterialsData> _items = new List<FloorMaterialsData>();
        
        private int _itemsInRow;
        private int _rowCount;

        private void Awake()
        {
            instance = this;
        }

        public void AddMaterial(FloorMaterialsData data)
        {
            _items.Add(data);
            
            var calculatedHeight = Mathf.CeilToInt(_items.Count / ItemsSelection.ITEMS_IN_ROW) * ItemsSelection.ITEM_OFFSET;

            floorView.GetComponent<RectTransform>().sizeDelta = new Vector2(ItemsSelection.VIEW_WIDTH, calculatedHeight);
            
            CreateItem(data);
        }

        private void CreateItem(FloorMaterialsData data)
        {
            var item = ObjectPlacer.Instance.GetObject(menuItemFloor, Vector3.zero, Vector3.zero, floorView.transform);
            // The first column sits at -ITEM_OFFSET, each further column one offset to the right,
            // and each row one offset lower. For example, _itemsInRow 2 and _rowCount 1 gives
            // (ITEM_OFFSET, -ITEM_OFFSET).
            item.GetComponent<MenuItemFloor>().Initialize(data.materialID, new Vector2(-ItemsSelection.ITEM_OFFSET + ItemsSelection.ITEM_OFFSET * _itemsInRow, -_rowCount * ItemsSelection.ITEM_OFFSET));
            _itemsInRow++;

            // Once a row holds ITEMS_IN_ROW items, the cursor wraps to column 0 of the next row.
            if (_itemsInRow != ItemsSelection.ITEMS_IN_ROW) return;
            
            _itemsInRow = 0;
            _rowCount++;
        }
    }
}
