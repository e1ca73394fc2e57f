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
            
            var calculatedHeight = Mathf.CeilToInt(_items.Count / 3f) * 140f;

            floorView.GetComponent<RectTransform>().sizeDelta = new Vector2(450, calculatedHeight);
            
            CreateItem(data);
        }

        private void CreateItem(FloorMaterialsData data)
        {
            var item = ObjectPlacer.Instance.GetObject(menuItemFloor, Vector3.zero, Vector3.zero, floorView.transform);
            item.GetComponent<MenuItemFloor>().Initialize(data.materialID, new Vector2(-140f + 140f * _itemsInRow, -_rowCount * 140));
            _itemsInRow++;

            if (_itemsInRow != 3) return;
            
            _itemsInRow = 0;
            _rowCount++;
        }
    }
}
