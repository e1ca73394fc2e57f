/*
 * Builds the furniture catalogue from the Catalogue JSON resource the first time any item is
 * requested, turning each entry into a FurnitureData and a generated cube template kept under a
 * hidden, inactive parent. Lookups by type name throw for unknown types. A template's collider and
 * mesh bounds come from the entry's size, with the pivot at the bottom centre, or at one edge for
 * wall items. Optional parts add a top surface, a light, pet animation, an image or a window view.
 * Workshop items are merged into the same dictionary.
 */
using System;
using System.Collections.Generic;
using Furniture;
using GeneralSystems.Switchable;
using ObjectsCustomization;
using PetsDLC;
using Steamworks;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace GeneralSystems
{
    public static partial class Storage
    {
        /// <summary>
        /// Templates are scaled up by this factor and their local sizes divided by it, so world
        /// size equals the catalogue size.
        /// </summary>
        private const float BASE_OBJECT_SCALE = 100f;
        private const float SURFACE_THICKNESS = 0.01f;

        private static readonly Dictionary<string, FurnitureData> _furniture = new Dictionary<string, FurnitureData>();
        private static GameObject _prefabsParent;

        [Serializable]
        private class Catalogue
        {
            public List<CatalogueItem> items = new List<CatalogueItem>();
        }

        [Serializable]
        private class CatalogueItem
        {
            public string type;
            public string tab;
            public string layer = "Furniture";
            public Vector3 size;
            public bool onWall;
            public bool surface;
            public string component;
            public bool addressable;
            public Vector3 defaultRotation;
            public List<string> placeableSurfaces = new List<string> { "Floor", "AditionalSurface" };
            public List<string> collideSurfaces = new List<string> { "Furniture", "Walls" };
            public bool requireDlc;
            public uint dlcAppId;
            public bool isNew;
            public bool isUpdated;
        }

        public static IEnumerable<FurnitureData> Furniture => Items.Values;

        private static Dictionary<string, FurnitureData> Items
        {
            get
            {
                // Unity also reports a destroyed parent as null, so losing it reloads the
                // catalogue from scratch.
                if (_prefabsParent == null) LoadCatalogue();
                return _furniture;
            }
        }

        public static GameObject GetObjectDefaultPrefab(string type) => Items[type].defaultPrefab;
        public static AssetReference GetObjectPrefab(string type) => Items[type].prefab;
        public static Vector3 GetObjectDefaultRotation(string type) => Items[type].defaultRotation;
        public static LayerMask GetObjectPlaceableSurfaces(string type) => Items[type].placeableSurfaces;
        public static LayerMask GetObjectCollideSurface(string type) => Items[type].collideSurfaces;
        public static Sprite GetObjectIcon(string type) => Items[type].icon;
        public static bool GetObjectRequireDlc(string type) => Items[type].requireDlc;
        public static AppId_t GetObjectDlcAppID(string type) => new AppId_t(Items[type].dlcAppId);
        public static bool GetItemIsNew(string type) => Items[type].isNew;
        public static bool GetItemIsUpdated(string type) => Items[type].isUpdated;

        /// <summary>
        /// Replaces any entry of the same type, including a catalogue one; going through Items
        /// loads the catalogue first, so a later load cannot wipe the addition.
        /// </summary>
        public static void AddWorkshopFurniture(FurnitureData data) => Items[data.type] = data;

        private static void LoadCatalogue()
        {
            // Clearing first makes a reload start from the resource alone; a type listed twice
            // keeps its last entry.
            _furniture.Clear();
            _prefabsParent = new GameObject("furniturePrefabs");
            // Inactive, so the templates neither render nor collide in the scene.
            _prefabsParent.SetActive(false);
            var catalogue = JsonUtility.FromJson<Catalogue>(Resources.Load<TextAsset>("Catalogue").text);
            foreach (var item in catalogue.items)
            {
                var data = ScriptableObject.CreateInstance<FurnitureData>();
                data.type = item.type;
                data.tab = item.tab;
                data.defaultRotation = item.defaultRotation;
                data.placeableSurfaces = LayerMask.GetMask(item.placeableSurfaces.ToArray());
                data.collideSurfaces = LayerMask.GetMask(item.collideSurfaces.ToArray());
                data.icon = _blankIcon;
                data.requireDlc = item.requireDlc;
                data.dlcAppId = item.dlcAppId;
                data.isNew = item.isNew;
                data.isUpdated = item.isUpdated;
                var prefab = CreatePrefab(item);
                // Here each type gets exactly one of the two prefab fields.
                if (item.addressable)
                    data.prefab = new AssetReference(prefab);
                else
                    data.defaultPrefab = prefab;
                _furniture[item.type] = data;
            }
        }

        private static GameObject CreatePrefab(CatalogueItem item)
        {
            // Example: size (200, 100, 60) becomes (2, 1, 0.6). A floor item is centred at (0,
            // 0.5, 0); a wall item is centred at (1, 0.5, 0), so it spans x from 0 to 2 from its
            // pivot.
            var size = item.size / BASE_OBJECT_SCALE;
            var center = new Vector3(item.onWall ? size.x / 2 : 0, size.y / 2, 0);

            var prefab = GameObject.CreatePrimitive(PrimitiveType.Cube);
            prefab.name = item.type;
            prefab.layer = LayerMask.NameToLayer(item.layer);
            prefab.transform.SetParent(_prefabsParent.transform);
            prefab.transform.localScale = Vector3.one * BASE_OBJECT_SCALE;
            // The mesh carries only bounds, and these set the renderer bounds used by the
            // tall-object height check.
            prefab.GetComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(center, size) };
            var collider = prefab.GetComponent<BoxCollider>();
            collider.center = center;
            collider.size = size;
            // One new material per template; clones get their own instances once their renderer's
            // materials are read.
            var material = prefab.GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Standard"));

            if (item.surface)
            {
                var surface = new GameObject("surface", typeof(BoxCollider));
                // This layer is in the default placeable list, so other items can stand on top.
                surface.layer = LayerMask.NameToLayer("AditionalSurface");
                surface.transform.SetParent(prefab.transform, false);
                var surfaceCollider = surface.GetComponent<BoxCollider>();
                // Sits at the top face; its tiny local thickness scales up to 0.01 world units.
                surfaceCollider.center = new Vector3(center.x, size.y, 0);
                surfaceCollider.size = new Vector3(size.x, SURFACE_THICKNESS / BASE_OBJECT_SCALE, size.z);
            }

            // Unknown or empty component names add nothing extra.
            switch (item.component)
            {
                case "lamp":
                    material.EnableKeyword("_EMISSION");
                    new GameObject("light", typeof(Light)).transform.SetParent(prefab.transform, false);
                    prefab.AddComponent<EmissionLightWithSwitchAlwaysOn>();
                    break;
                case "pet":
                    prefab.AddComponent<Animator>();
                    prefab.AddComponent<PetsAnimationController>();
                    break;
                case "picture":
                    prefab.AddComponent<CustomImageUpload>();
                    break;
                case "window":
                    // Two slots let Window swap its last slot for the view while the first keeps
                    // the body material.
                    prefab.GetComponent<Renderer>().sharedMaterials = new[] { material, material };
                    prefab.AddComponent<Window>();
                    break;
            }
            prefab.AddComponent<FurniturePiece>();
            return prefab;
        }
    }
}
