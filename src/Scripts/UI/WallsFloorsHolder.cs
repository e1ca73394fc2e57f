/*
 * Fills the wall and floor material menus once at start with a three-column grid of items numbered
 * from 1 to the last material id. It uses the spacing, width and column constants from
 * ItemsSelection. Each view's RectTransform is first sized to fit its rows. Each item is then
 * taken from ObjectPlacer under that view and given its number as a string and its grid position.
 */
using GeneralSystems;
using UnityEngine;

namespace UI
{
    public class WallsFloorsHolder : MonoBehaviour
    {
        [SerializeField] private GameObject floorView;
        [SerializeField] private GameObject wallView;
        [SerializeField] private GameObject menuItemWall;
        [SerializeField] private GameObject menuItemFloor;

        private const int LAST_WALL_MATERIAL_ID = 120;
        private const int LAST_FLOOR_MATERIAL_ID = 94;

        private void Start()
        {
            InitializeView();
        }

        private void InitializeView()
        {
            // ITEMS_IN_ROW is a float, so this divides without truncation: 120 / 3 = 40 rows, and
            // 40 × 140 gives a height of 5600.
            float requiredHeight = Mathf.CeilToInt(LAST_WALL_MATERIAL_ID/ItemsSelection.ITEMS_IN_ROW) * ItemsSelection.ITEM_OFFSET;

            wallView.GetComponent<RectTransform>().sizeDelta = new Vector2(ItemsSelection.VIEW_WIDTH, requiredHeight);
            
            int currentRow = 0;
            int itemsInRow = 0;
            for (int i = 1; i <= LAST_WALL_MATERIAL_ID; i++)
            {
                GameObject newItem = ObjectPlacer.Instance.GetObject(menuItemWall, Vector3.zero, Vector3.zero,
                    wallView.transform);
                MenuItemWall itemScript = newItem.GetComponent<MenuItemWall>();
                // Columns sit at x = -140, 0 and 140, and each row is 140 lower; e.g. item 5 is
                // the second item of row 1, so it lands at (0, -140).
                Vector2 position = new Vector2(-ItemsSelection.ITEM_OFFSET + ItemsSelection.ITEM_OFFSET * itemsInRow, -currentRow * ItemsSelection.ITEM_OFFSET);
                itemScript.Initialize(i.ToString(), position);
                itemsInRow++;
                // Comparing the int counter with the float constant 3 wraps to the next row after
                // every third item.
                if (itemsInRow == ItemsSelection.ITEMS_IN_ROW)
                {
                    itemsInRow = 0;
                    currentRow++;
                }
            }
            
            // 94 / 3 = 31.33 rounds up to 32 rows, so the floor view is 4480 tall and its last row
            // holds a single item.
            requiredHeight = Mathf.CeilToInt(LAST_FLOOR_MATERIAL_ID/ItemsSelection.ITEMS_IN_ROW) * ItemsSelection.ITEM_OFFSET;
            currentRow = 0;
            itemsInRow = 0;
            floorView.GetComponent<RectTransform>().sizeDelta = new Vector2(ItemsSelection.VIEW_WIDTH, requiredHeight);
            for (int i = 1; i <= LAST_FLOOR_MATERIAL_ID; i++)
            {
                GameObject newItem = ObjectPlacer.Instance.GetObject(menuItemFloor, Vector3.zero, Vector3.zero,
                    floorView.transform);
                MenuItemFloor itemScript = newItem.GetComponent<MenuItemFloor>();
                Vector2 position = new Vector2(-ItemsSelection.ITEM_OFFSET + ItemsSelection.ITEM_OFFSET * itemsInRow, -currentRow * ItemsSelection.ITEM_OFFSET);
                itemScript.Initialize(i.ToString(), position);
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
