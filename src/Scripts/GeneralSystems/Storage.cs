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
            public Color color;
            public bool onWall;
            public bool surface;
            public string component;
            public bool addressable;
            public Vector3 defaultRotation;
            public List<string> placeableSurfaces = new List<string>();
            public List<string> collideSurfaces = new List<string>();
            public bool requireDlc;
            public uint dlcAppId;
            public bool isNew;
            public bool isUpdated;
        }

        public static IEnumerable<FurnitureData> Furniture
        {
            get
            {
                if (_prefabsParent == null) LoadCatalogue();
                return _furniture.Values;
            }
        }

        public static GameObject GetObjectDefaultPrefab(string type) => GetFurniture(type).defaultPrefab;
        public static AssetReference GetObjectPrefab(string type) => GetFurniture(type).prefab;
        public static Vector3 GetObjectDefaultRotation(string type) => GetFurniture(type).defaultRotation;
        public static LayerMask GetObjectPlaceableSurfaces(string type) => GetFurniture(type).placeableSurfaces;
        public static LayerMask GetObjectCollideSurface(string type) => GetFurniture(type).collideSurfaces;
        public static Sprite GetObjectIcon(string type) => GetFurniture(type).icon;
        public static bool GetObjectRequireDlc(string type) => GetFurniture(type).requireDlc;
        public static AppId_t GetObjectDlcAppID(string type) => new AppId_t(GetFurniture(type).dlcAppId);
        public static bool GetItemIsNew(string type) => GetFurniture(type).isNew;
        public static bool GetItemIsUpdated(string type) => GetFurniture(type).isUpdated;

        public static void AddWorkshopFurniture(FurnitureData data)
        {
            if (_prefabsParent == null) LoadCatalogue();
            _furniture[data.type] = data;
        }

        private static FurnitureData GetFurniture(string type)
        {
            if (_prefabsParent == null) LoadCatalogue();
            return _furniture[type];
        }

        private static void LoadCatalogue()
        {
            _furniture.Clear();
            _prefabsParent = new GameObject("furniturePrefabs");
            _prefabsParent.SetActive(false);
            var catalogue = JsonUtility.FromJson<Catalogue>(Resources.Load<TextAsset>("Catalogue").text);
            var icon = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            foreach (var item in catalogue.items)
            {
                var data = ScriptableObject.CreateInstance<FurnitureData>();
                data.name = item.type;
                data.type = item.type;
                data.tab = item.tab;
                data.defaultRotation = item.defaultRotation;
                data.placeableSurfaces = LayerMask.GetMask(item.placeableSurfaces.ToArray());
                data.collideSurfaces = LayerMask.GetMask(item.collideSurfaces.ToArray());
                data.icon = icon;
                data.requireDlc = item.requireDlc;
                data.dlcAppId = item.dlcAppId;
                data.isNew = item.isNew;
                data.isUpdated = item.isUpdated;
                var prefab = CreatePrefab(item);
                if (item.addressable)
                    data.prefab = new AssetReference(prefab);
                else
                    data.defaultPrefab = prefab;
                _furniture[item.type] = data;
            }
        }

        private static GameObject CreatePrefab(CatalogueItem item)
        {
            var size = item.size / BASE_OBJECT_SCALE;
            var center = new Vector3(item.onWall ? size.x / 2 : 0, size.y / 2, 0);

            var prefab = GameObject.CreatePrimitive(PrimitiveType.Cube);
            prefab.name = item.type;
            prefab.layer = LayerMask.NameToLayer(item.layer);
            prefab.transform.SetParent(_prefabsParent.transform);
            prefab.transform.localScale = Vector3.one * BASE_OBJECT_SCALE;
            prefab.GetComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(center, size) };
            var material = new Material(Shader.Find("Standard")) { color = item.color };
            prefab.GetComponent<Renderer>().sharedMaterials = new[] { material };

            if (item.surface)
            {
                var surface = new GameObject("surface", typeof(BoxCollider));
                surface.layer = LayerMask.NameToLayer("AditionalSurface");
                surface.transform.SetParent(prefab.transform, false);
                var surfaceCollider = surface.GetComponent<BoxCollider>();
                surfaceCollider.center = new Vector3(center.x, size.y, 0);
                surfaceCollider.size = new Vector3(size.x, SURFACE_THICKNESS / BASE_OBJECT_SCALE, size.z);
            }

            switch (item.component)
            {
                case "lamp":
                    material.EnableKeyword("_EMISSION");
                    var light = new GameObject("light");
                    light.transform.SetParent(prefab.transform, false);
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
                    prefab.AddComponent<Window>();
                    break;
            }
            prefab.AddComponent<FurniturePiece>();
            return prefab;
        }
    }
}
