/*
 * Holds before and after colour lists for each wall and applies one set or the other, skipping
 * walls destroyed since.
 */
using System.Collections.Generic;
using RoomCreation.Walls;
using UnityEngine;

namespace GeneralSystems.Commands
{
    public class WallsColorChangeCommand : ICommand
    {
        public bool SelectAll;
        public readonly List<KeyValuePair<BaseWall, List<Color>>> OldColors = new List<KeyValuePair<BaseWall, List<Color>>>();
        public readonly List<KeyValuePair<BaseWall, List<Color>>> NewColors = new List<KeyValuePair<BaseWall, List<Color>>>();

        public void Execute() => ApplyColors(NewColors);

        public void Undo() => ApplyColors(OldColors);

        private static void ApplyColors(List<KeyValuePair<BaseWall, List<Color>>> wallsColors)
        {
            foreach (KeyValuePair<BaseWall, List<Color>> wallColors in wallsColors)
            {
                // Each colour list needs at least one entry per material slot of its wall, since
                // SetWallMaterialColors indexes it by slot.
                if (wallColors.Key != null) wallColors.Key.SetWallMaterialColors(wallColors.Value);
            }
        }
    }
}
