/*
 * Static instance exposing a public objectScaling flag for other scripts.
 */
using UnityEngine;

namespace Scaling
{
    public class ScaleToolManager : MonoBehaviour
    {
        public static ScaleToolManager instance;

        public bool objectScaling;

        private void Awake()
        {
            instance = this;
        }
    }
}
