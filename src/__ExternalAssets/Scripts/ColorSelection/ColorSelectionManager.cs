/*
 * Shows an RGB slider panel for one material at a time and recolors that material live.
 * EnableColorSelection copies the material's color into the sliders before binding it. After that,
 * every slider move rebuilds the color from all three sliders and keeps the material's alpha. It
 * also sets the emission color when asked, and raises OnColorCommandInvoked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ColorSelection
{
    public class ColorSelectionManager : MonoBehaviour
    {
        public static ColorSelectionManager instance;
        public static event Action OnColorCommandInvoked;

        [SerializeField] private GameObject colorPicker;
        [SerializeField] private Slider redSlider;
        [SerializeField] private Slider greenSlider;
        [SerializeField] private Slider blueSlider;

        private static readonly int EmissionColor = Shader.PropertyToID("_EmissionColor");
        private Material _material;
        private bool _emission;

        private void Awake()
        {
            instance = this;
            redSlider.onValueChanged.AddListener(ChangeColor);
            greenSlider.onValueChanged.AddListener(ChangeColor);
            blueSlider.onValueChanged.AddListener(ChangeColor);
        }

        public void EnableColorSelection(Material material, bool emission)
        {
            // Unbinding first makes the slider assignments below, which fire onValueChanged,
            // return early in ChangeColor instead of writing a half-loaded color into the
            // previously bound material.
            _material = null;
            redSlider.value = material.color.r;
            greenSlider.value = material.color.g;
            blueSlider.value = material.color.b;
            _material = material;
            _emission = emission;
            colorPicker.SetActive(true);
        }

        public void TurnOffColorPicker()
        {
            _material = null;
            colorPicker.SetActive(false);
        }

        private void ChangeColor(float value)
        {
            if (_material == null) return;
            var color = new Color(redSlider.value, greenSlider.value, blueSlider.value, _material.color.a);
            _material.color = color;
            // Emission is the color times 3, alpha included: sliders 0.2, 0.5, 0.1 give emission
            // 0.6, 1.5, 0.3.
            if (_emission) _material.SetColor(EmissionColor, color * 3);
            OnColorCommandInvoked?.Invoke();
        }
    }
}
