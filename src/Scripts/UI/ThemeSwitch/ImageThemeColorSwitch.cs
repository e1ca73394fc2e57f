/*
 * Tweens the attached Image's colour over a quarter second to the dark or default colour each time
 * the static theme event fires. The handler is added in Awake and removed in OnDestroy.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UI.ThemeSwitch
{
    [RequireComponent(typeof(Image))]
    public class ImageThemeColorSwitch : MonoBehaviour
    {
        private const float TWEEN_TIME = 0.25f;
        [SerializeField] private Color defaultColor;
        [SerializeField] private Color darkThemeColor;

        private Image _image;
        
        private void Awake()
        {
            ThemeSwitchButton.OnThemeSwitched += SwitchTheme;
            _image = GetComponent<Image>();
        }

        private void SwitchTheme(ThemeSwitchButton.Theme theme)
        {
            // Stopping tweens already running on the image lets the newest switch win when themes
            // change quickly.
            _image.DOKill();
            Color finalColor = theme == ThemeSwitchButton.Theme.DarkMode
                ? darkThemeColor
                : defaultColor;
            _image.DOColor(finalColor, TWEEN_TIME);
        }

        private void OnDestroy()
        {
            ThemeSwitchButton.OnThemeSwitched -= SwitchTheme;
        }
    }
}
