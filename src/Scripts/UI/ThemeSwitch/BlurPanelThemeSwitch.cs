/*
 * Restyles a translucent blur panel whenever the static theme event fires. The event is subscribed
 * in Awake and removed in OnDestroy. Each switch tweens the panel colour to the dark or default
 * value and sets its sprite blending at once.
 */
using DG.Tweening;
using LeTai.Asset.TranslucentImage;
using UnityEngine;

namespace UI.ThemeSwitch
{
    public class BlurPanelThemeSwitch : MonoBehaviour
    {
        private const float TWEEN_TIME = 0.25f;
        [SerializeField] private Color defaultColor;
        [SerializeField] private Color darkThemeColor;
        [SerializeField] private TranslucentImage translucentImage;
        [SerializeField] private float darkBlending = 0.7f;
        [SerializeField] private float defaultBlending = 0.2f;
        
        private void Awake()
        {
            ThemeSwitchButton.OnThemeSwitched += SwitchTheme;
        }

        private void SwitchTheme(ThemeSwitchButton.Theme theme)
        {
            // Killing running tweens first keeps a fast repeat switch from leaving two colour
            // tweens fighting. The blending value is not tweened, so it jumps straight to its new
            // value.
            translucentImage.DOKill();
            Color finalColor = theme == ThemeSwitchButton.Theme.DarkMode
                ? darkThemeColor
                : defaultColor;
            translucentImage.DOColor(finalColor, TWEEN_TIME);
            translucentImage.spriteBlending = theme == ThemeSwitchButton.Theme.DarkMode ? darkBlending : defaultBlending;
        }

        private void OnDestroy()
        {
            ThemeSwitchButton.OnThemeSwitched -= SwitchTheme;
        }
    }
}
