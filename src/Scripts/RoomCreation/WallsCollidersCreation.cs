/*
 * Adds a box collider to every wall and column once the room is generated, then announces that the
 * colliders exist.
 */
using System;
using UnityEngine;

namespace RoomCreation
{
    public class WallsCollidersCreation : MonoBehaviour
    {
        public static event Action OnWallsCollidersGenerated;

        private void Awake()
        {
            RoomCreationManager.OnRoomGenerated += CreateColliders;
        }

        private void CreateColliders(Vector2 minPoint, Vector2 maxPoint, bool sameSize)
        {
            foreach (GameObject wall in RoomCreationManager.instance.Walls) wall.AddComponent<BoxCollider>();
            foreach (GameObject column in RoomCreationManager.instance.Columns) column.AddComponent<BoxCollider>();
            // Raised after both loops, so listeners find every collider in place.
            OnWallsCollidersGenerated?.Invoke();
        }

        private void OnDestroy()
        {
            RoomCreationManager.OnRoomGenerated -= CreateColliders;
        }
    }
}
