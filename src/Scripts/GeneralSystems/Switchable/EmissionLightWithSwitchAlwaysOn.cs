/*
 * Turns a lamp's child light and its emission on or off together. A freshly placed lamp starts
 * switched on, and a loaded one is left as it is.
 */
using Furniture;
using UnityEngine;

namespace GeneralSystems.Switchable
{
    public class EmissionLightWithSwitchAlwaysOn : MonoBehaviour, ISwitchable
    {
        private static readonly int EmissionColor = Shader.PropertyToID("_EmissionColor");
        private const float EMISSION_INTENSITY = 3f;

        [SerializeField] private int emissionMaterialIndex;

        private Light _light;

        public bool IsOn { get; private set; }

        private void Awake()
        {
            _light = GetComponentInChildren<Light>();
        }

        private void Start()
        {
            if (!GetComponent<FurniturePiece>().isLoaded && !IsOn) SwitchActiveState();
        }

        public void SwitchActiveState()
        {
            IsOn = !IsOn;
            _light.enabled = IsOn;
            var material = GetComponent<FurniturePiece>().materials[emissionMaterialIndex];
            // Emission is the base colour times 3, e.g. (1, 0.5, 0) gives (3, 1.5, 0); it is set
            // on the piece's cached material, so placing does not undo it.
            material.SetColor(EmissionColor, IsOn ? material.color * EMISSION_INTENSITY : Color.black);
        }
    }
}
