/*
 * Serializable records that JsonUtility writes to and reads from each save slot file: slot name,
 * date and image, user settings, the room outline, wall materials and colors, the floor material
 * id, the window view and one entry per placed furniture piece.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Saving
{
    [Serializable]
    public class SaveData
    {
        public string saveName;
        public string date;
        public string image;
        /// <summary>
        /// Stays false in slots that hold only a name, date and image, so loading falls back to the
        /// starting room.
        /// </summary>
        public bool roomSaved;
        public int language;
        public int vSyncCount;
        public bool tips;
        public bool hideTallObjects;
        public List<Vector2> roomPoints = new List<Vector2>();
        public List<WallData> walls = new List<WallData>();
        public string floorMaterial;
        public int windowView;
        public List<PieceData> furniture = new List<PieceData>();
    }

    [Serializable]
    public class WallData
    {
        public string material;
        public List<Color> colors = new List<Color>();
    }

    [Serializable]
    public class PieceData
    {
        public string type;
        public Vector3 position;
        public float rotation;
        public Vector3 scale;
        /// <summary>
        /// Local x and z Euler angles; rotation holds y.
        /// </summary>
        public Vector2 wallRotation;
        public List<Color> colors = new List<Color>();
        public int animIndex;
        public string imagePath;
        public bool active;
        public bool collision;
        public bool lightFetched;
        public bool mirrored;
    }
}
