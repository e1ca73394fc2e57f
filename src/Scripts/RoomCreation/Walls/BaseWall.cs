/*
 * Reads and sets per-slot colours of a wall's renderer and applies wall materials. Materials that
 * cannot change colour have their colour reapplied every frame, so any later colour change on
 * those slots is reverted.
 */
using System.Collections.Generic;
using System.Linq;
using RoomCustomization;
using UnityEngine;

namespace RoomCreation.Walls
{
    public class BaseWall : MonoBehaviour
    {
        public Renderer rend;

        private readonly Dictionary<int, Color> _fixedColors = new Dictionary<int, Color>();

        public List<Color> GetWallMaterialColors()
        {
            return rend.materials.Select(material => material.color).ToList();
        }

        public void SetWallMaterialColors(List<Color> colors)
        {
            Material[] materials = rend.materials;
            // colors must hold at least one entry per material slot.
            for (int i = 0; i < materials.Length; i++) materials[i].color = colors[i];
            rend.materials = materials;
        }

        public void SetMaterial(WallMaterialsData data)
        {
            Material[] materials = rend.materials;
            // Starts at 1, so slot 0 keeps its material.
            for (int i = 1; i < materials.Length; i++)
            {
                // A copy per slot, so colouring one slot leaves the shared source material alone.
                materials[i] = new Material(data.material);
                if (data.canChangeColor) _fixedColors.Remove(i);
                else _fixedColors[i] = data.material.color;
            }
            rend.materials = materials;
        }

        private void LateUpdate()
        {
            if (_fixedColors.Count == 0) return;
            Material[] materials = rend.materials;
            foreach (KeyValuePair<int, Color> fixedColor in _fixedColors) materials[fixedColor.Key].color = fixedColor.Value;
            rend.materials = materials;
        }
    }
}
