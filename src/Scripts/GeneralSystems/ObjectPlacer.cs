/*
 * Spawns furniture from templates through a static instance set in Awake.
 */
using UnityEngine;

namespace GeneralSystems
{
    public class ObjectPlacer : MonoBehaviour
    {
        public static ObjectPlacer Instance;

        private void Awake()
        {
            Instance = this;
        }

        public GameObject GetObject(GameObject prefab, Vector3 position, Vector3 eulerRotation, Transform parent)
        {
            var obj = Instantiate(prefab, position, Quaternion.Euler(eulerRotation), parent);
            // Forces the clone active, whatever the template's own active flag.
            obj.SetActive(true);
            return obj;
        }
    }
}
