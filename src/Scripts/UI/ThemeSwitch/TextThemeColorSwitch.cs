/*
 * Tweens the attached text's colour over a quarter second to the dark or default colour each time
 * the static theme event fires. The handler is added in Awake and removed in OnDestroy.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace UI.ThemeSwitch
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TextThemeColorSwitch : MonoBehaviour
    {
        private const float TWEEN_TIME = 0.25f;
        [SerializeField] private Color defaultColor;
        [SerializeField] private Color darkThemeColor;

        private TextMeshProUGUI _text;
        
        private void Awake()
        {
            ThemeSwitchButton.OnThemeSwitched += SwitchTheme;
            _text = GetComponent<TextMeshProUGUI>();
        }

        private void SwitchTheme(ThemeSwitchButton.Theme theme)
        {
            // Stopping tweens already running on the text lets the newest switch win when themes
            // change quickly.
            _text.DOKill();
            Color finalColor = theme == ThemeSwitchButton.Theme.DarkMode
                ? darkThemeColor
                : defaultColor;
            _text.DOColor(finalColor, TWEEN_TIME);
        }

        private void OnDestroy()
        {
            ThemeSwitchButton.OnThemeSwitched -= SwitchTheme;
        }
    }
}
