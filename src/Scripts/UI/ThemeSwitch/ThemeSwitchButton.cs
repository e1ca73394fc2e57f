/*
 * Each click on the attached button flips between the Default and DarkMode themes and broadcasts
 * the new theme through a static event. The theme is held per button and starts at Default, so the
 * first click sends DarkMode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI.ThemeSwitch
{
    [RequireComponent(typeof(Button))]
    public class ThemeSwitchButton : MonoBehaviour
    {
        public enum Theme
        {
            Default,
            DarkMode
        }

        public static event Action<Theme> OnThemeSwitched;

        private Theme _currentTheme;

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(SwitchTheme);
        }

        private void SwitchTheme()
        {
            _currentTheme = _currentTheme == Theme.Default ? Theme.DarkMode : Theme.Default;
            OnThemeSwitched?.Invoke(_currentTheme);
        }
    }
}
