/*
 * Each frame, flags whether this piece's world-aligned bounds overlap any collider on the chosen
 * layers that is not the piece itself or one of its children. The flag is reset every frame and
 * stays false while the piece's collision is off.
 */
using Furniture;
using UnityEngine;

namespace Placing
{
    public class CollisionChecker : MonoBehaviour
    {
        private const float CONTACT_TOLERANCE = 0.01f;

        public FurniturePiece piece;
        public LayerMask collisionLayerMask;
        public bool isColliding;

        private Collider _collider;

        private void Awake()
        {
            _collider = GetComponent<Collider>();
        }

        private void Update()
        {
            isColliding = false;
            if (!piece.collisionActive) return;

            var bounds = _collider.bounds;
            // The 0.01 shrink on each axis keeps plain face contact from counting: extents of 0.5
            // are queried as 0.49, so a neighbour that only touches reads as clear.
            var extents = bounds.extents - Vector3.one * CONTACT_TOLERANCE;
            foreach (var other in Physics.OverlapBox(bounds.center, extents, Quaternion.identity, collisionLayerMask))
            {
                if (other.transform.IsChildOf(transform)) continue;
                isColliding = true;
                return;
            }
        }
    }
}
