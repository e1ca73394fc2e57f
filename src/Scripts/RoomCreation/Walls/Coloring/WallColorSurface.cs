/*
 * Tells which renderer material slot this wall surface maps to.
 */
using UnityEngine;

namespace RoomCreation.Walls.Coloring
{
    public class WallColorSurface : MonoBehaviour
    {
        [SerializeField] private int materialIndex;

        public int GetRendererMaterialReference => materialIndex;
    }
}
