/*
 * Builds a wallpaper entry at runtime for a downloaded Workshop item: it copies baseMaterial,
 * reads the tiling from the item's .bin file and the image from its folder, and wraps both in a
 * new WallMaterialsData. The entry is added to Storage and WorkshopWallsHolder, then SteamWorkshop
 * is flagged as having fetched content.
 */
using System.IO;
using GeneralSystems;
using RoomCustomization;
using UnityEngine;

namespace Steam.Workshop
{
    public partial class WallpaperSoGenerator : MonoBehaviour
    {
        public static WallpaperSoGenerator instance;

        [SerializeField] private Material baseMaterial;
        
        private static readonly int MainTex = Shader.PropertyToID("_BaseMap");
        private static readonly int Tiling = Shader.PropertyToID("_Tiling");
        
        private void Awake()
        {
            instance = this;
        }

        public void GenerateSo(string materialName)
        {
            var wallData = ScriptableObject.CreateInstance<WallMaterialsData>();

            // Copying baseMaterial leaves the shared asset untouched, so each wallpaper keeps its
            // own texture and tiling.
            var material = new Material(baseMaterial);
            material.name = materialName;
            
            // The .bin path is relative to the working directory, while the image is looked up
            // under Application.dataPath.
            var tiling = MaterialConverter.instance.BytesToVector2(File.ReadAllBytes("WorkshopWallpapers/" + materialName + ".bin"));
            var sampleTexture = WorkshopUtilities.GetImageFromFolder(Application.dataPath + "/Wallpapers/Workshop/" + materialName);
            
            material.SetTexture(MainTex, sampleTexture);
            material.SetVector(Tiling, tiling);            
            
            wallData.materialID = materialName;
            wallData.material = material;
            wallData.materialIcon = Sprite.Create(sampleTexture, new Rect(0.0f, 0.0f, sampleTexture.width, sampleTexture.height),Vector2.zero);
            wallData.canChangeColor = false;
            
            Storage.AddWorkshopWallPaper(wallData);
            WorkshopWallsHolder.instance.AddMaterial(wallData);

            SteamWorkshop.singleton.fetchedContent = true;
        }
    }
}
