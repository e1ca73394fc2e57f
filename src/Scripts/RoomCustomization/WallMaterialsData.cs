/*
 * Asset pairing a wall material ID with its material, icon and color-change flag.
 */
using UnityEngine;

namespace RoomCustomization
{
    public class WallMaterialsData : ScriptableObject
    {
        public string materialID;
        public Material material;
        public Sprite materialIcon;
        public bool canChangeColor;
    }
}
