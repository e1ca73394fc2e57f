/*
 * Turns a loaded workshop model into a FurnitureData entry at runtime. The type is the file name
 * and the icon is the image in the item's Furniture/Workshop folder. A carpet tag limits placement
 * to floors and collision to carpets and walls. The entry is added to Storage and the furniture
 * list, then fetchedContent is set so the SteamWorkshop download loop moves to the next item.
 */
using System.Linq;
using GeneralSystems;
using UI;
using UnityEngine;

namespace Steam.Workshop
{
    public class FurnitureSoGenerator : MonoBehaviour
    {
        public static FurnitureSoGenerator instance;

        private void Awake()
        {
            instance = this;
        }

        public void GenerateSo(GameObject model, string fileName, string[] tags)
        {
            var isCarpet = tags.Contains("Carpet/Mouse pad");
            var icon = WorkshopUtilities.GetImageFromFolder(Application.dataPath + "/Furniture/Workshop/" + fileName);
            var data = ScriptableObject.CreateInstance<FurnitureData>();
            data.type = fileName;
            data.tab = "workshop";
            data.defaultPrefab = model;
            data.placeableSurfaces = isCarpet ? LayerMask.GetMask("Floor") : LayerMask.GetMask("Floor", "AditionalSurface");
            data.collideSurfaces = LayerMask.GetMask(isCarpet ? "Carpets" : "Furniture", "Walls");
            data.icon = Sprite.Create(icon, new Rect(0, 0, icon.width, icon.height), Vector2.zero);
            Storage.AddWorkshopFurniture(data);
            FurnitureHolder.instance.AddItem(data);
            SteamWorkshop.singleton.fetchedContent = true;
        }
    }
}
