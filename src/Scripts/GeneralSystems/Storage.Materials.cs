/*
 * Builds wall, floor and window-view materials from hex colour strings in the Materials resource
 * when Storage is first used. It serves wall and floor materials by string id and view materials
 * by index. Wall and floor ids are one-based strings of their list position, and workshop items
 * can add or replace entries under their own id. Every icon is one shared 1×1 sprite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RoomCustomization;
using UnityEngine;

namespace GeneralSystems
{
    public static partial class Storage
    {
        /// <summary>
        /// Static initialisers within this file run in order, so this and _blankIcon must stay
        /// above the dictionaries that read them.
        /// </summary>
        private static readonly MaterialsFile _materials = JsonUtility.FromJson<MaterialsFile>(Resources.Load<TextAsset>("Materials").text);
        private static readonly Sprite _blankIcon = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        /// <summary>
        /// ToDictionary throws on a duplicate id, but ids come from list positions and so are
        /// distinct.
        /// </summary>
        private static readonly Dictionary<string, WallMaterialsData> _wallMaterials = _materials.walls.Select(CreateWallMaterial).ToDictionary(data => data.materialID);
        private static readonly Dictionary<string, FloorMaterialsData> _floorMaterials = _materials.floors.Select(CreateFloorMaterial).ToDictionary(data => data.materialID);
        /// <summary>
        /// View materials are named by zero-based index, unlike walls and floors.
        /// </summary>
        private static readonly Material[] _views = _materials.views.Select((color, id) => CreateMaterial(color, id.ToString())).ToArray();

        [Serializable]
        private class MaterialsFile
        {
            public string[] walls;
            public string[] floors;
            public string[] views;
            public string[] fixedColorWalls;
            public string[] newWalls;
            public string[] newFloors;
        }

        /// <summary>
        /// Unknown ids give null here, whereas the icon getters below throw.
        /// </summary>
        public static WallMaterialsData GetWallMaterial(string id) => _wallMaterials.GetValueOrDefault(id);
        public static FloorMaterialsData GetFloorMaterial(string id) => _floorMaterials.GetValueOrDefault(id);
        public static Sprite GetWallMaterialIcon(string id) => _wallMaterials[id].materialIcon;
        public static Sprite GetFloorMaterialIcon(string id) => _floorMaterials[id].materialIcon;
        public static bool GetWallMaterialIsNew(string id) => _materials.newWalls.Contains(id);
        public static bool GetFloorMaterialIsNew(string id) => _materials.newFloors.Contains(id);
        public static Material GetViewMaterial(int id) => _views[id];
        public static Sprite GetViewIcon(int id) => _blankIcon;

        public static void AddWorkshopWallPaper(WallMaterialsData data) => _wallMaterials[data.materialID] = data;
        public static void AddWorkshopFloor(FloorMaterialsData data) => _floorMaterials[data.materialID] = data;

        private static WallMaterialsData CreateWallMaterial(string color, int index)
        {
            var data = ScriptableObject.CreateInstance<WallMaterialsData>();
            data.materialID = (index + 1).ToString();
            data.material = CreateMaterial(color, data.materialID);
            data.materialIcon = _blankIcon;
            // fixedColorWalls holds these one-based ids, e.g. "1" for the first wall colour.
            data.canChangeColor = !_materials.fixedColorWalls.Contains(data.materialID);
            return data;
        }

        private static FloorMaterialsData CreateFloorMaterial(string color, int index)
        {
            var data = ScriptableObject.CreateInstance<FloorMaterialsData>();
            data.materialID = (index + 1).ToString();
            data.material = CreateMaterial(color, data.materialID);
            data.materialIcon = _blankIcon;
            return data;
        }

        private static Material CreateMaterial(string hexColor, string id)
        {
            // Example: "FF8000" parses to 0xFF8000, giving red 255, green 128 and blue 0, that is
            // (1, 0.502, 0).
            int rgb = Convert.ToInt32(hexColor, 16);
            return new Material(Shader.Find("Standard")) { name = id, color = new Color((rgb >> 16) / 255f, (rgb >> 8 & 255) / 255f, (rgb & 255) / 255f) };
        }
    }
}
