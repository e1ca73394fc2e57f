/*
 * Exposes, through a static instance, whether the room may currently be rotated.
 */
using UnityEngine;

namespace RoomCreation
{
    public class RoomRotation : MonoBehaviour
    {
        public static RoomRotation instance;

        public bool canRotate = true;

        private void Awake()
        {
            instance = this;
        }
    }
}
