/*
 * Swaps the attached Image's sprite between a default and a dark version whenever the static theme
 * event fires, with no tween. It subscribes in Awake and unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.ThemeSwitch
{
    [RequireComponent(typeof(Image))]
    public class ImageThemeSpriteSwap : MonoBehaviour
    {
        [SerializeField] private Sprite defaultSprite;
        [SerializeField] private Sprite darkSprite;

        private Image _image;
        
        private void Awake()
        {
            ThemeSwitchButton.OnThemeSwitched += SwitchTheme;
            _image = GetComponent<Image>();
        }

        private void SwitchTheme(ThemeSwitchButton.Theme theme)
        {
            // Any theme other than DarkMode gets the default sprite.
            _image.sprite = theme == ThemeSwitchButton.Theme.DarkMode
                ? darkSprite
                : defaultSprite;
        }

        private void OnDestroy()
        {
            ThemeSwitchButton.OnThemeSwitched -= SwitchTheme;
        }
    }
}
