/*
 * Describes one floor material: its string id, material and icon.
 */
using UnityEngine;

namespace RoomCustomization
{
    public class FloorMaterialsData : ScriptableObject
    {
        public string materialID;
        public Material material;
        public Sprite materialIcon;
    }
}
