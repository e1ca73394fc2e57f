/*
 * Builds a floor material entry for a downloaded workshop floor. The tiling comes from
 * WorkshopFloors/<name>.bin through MaterialConverter, and the texture from the image in the
 * item's Floors/Workshop folder. Both go onto a copy of baseMaterial named after the item. The
 * entry is added to Storage and the workshop floors list, then fetchedContent releases the
 * SteamWorkshop download loop.
 */
using System.IO;
using GeneralSystems;
using RoomCustomization;
using UnityEngine;

namespace Steam.Workshop
{
    public partial class WallpaperSoGenerator
    {
        public void GenerateFloorSo(string materialName)
        {
            var floorData = ScriptableObject.CreateInstance<FloorMaterialsData>();
            var tiling = MaterialConverter.instance.BytesToVector2(File.ReadAllBytes("WorkshopFloors/" + materialName + ".bin"));
            var sampleTexture = WorkshopUtilities.GetImageFromFolder(Application.dataPath + "/Floors/Workshop/" + materialName);
            floorData.material = new Material(baseMaterial) { name = materialName };
            floorData.material.SetTexture(MainTex, sampleTexture);
            floorData.material.SetVector(Tiling, tiling);
            floorData.materialID = materialName;
            floorData.materialIcon = Sprite.Create(sampleTexture, new Rect(0, 0, sampleTexture.width, sampleTexture.height), Vector2.zero);
            Storage.AddWorkshopFloor(floorData);
            WorkshopFloorsHolder.instance.AddMaterial(floorData);
            SteamWorkshop.singleton.fetchedContent = true;
        }
    }
}
