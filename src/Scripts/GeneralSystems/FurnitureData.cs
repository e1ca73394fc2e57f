/*
 * Describes one furniture type for the catalogue: its prefab (a direct one or an addressable
 * reference), default rotation, the layers it can stand on and collides with, its icon, and add-on
 * flags.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace GeneralSystems
{
    public class FurnitureData : ScriptableObject
    {
        public string type;
        public string tab;
        public GameObject defaultPrefab;
        public AssetReference prefab;
        public Vector3 defaultRotation;
        public LayerMask placeableSurfaces;
        public LayerMask collideSurfaces;
        public Sprite icon;
        public bool requireDlc;
        public uint dlcAppId;
        public bool isNew;
        public bool isUpdated;
    }
}
