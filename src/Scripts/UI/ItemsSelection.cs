/*
 * Drives a tabbed panel where the button at index i in buttons opens or closes the view at the
 * same index in views. All views sit under one groupsParent, which scales in and out with DOTween.
 * A click first recolors the buttons, then switches the view, and both steps are skipped while a
 * close animation runs. Closing the shop menu (LeftUIMenu.OnShopClosed) shrinks the panel and
 * resets every button color. A theme switch only stores the theme, which picks the color pair for
 * the next recolor. The public layout constants are shared with the classes that fill these views
 * with grid items.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UI.ThemeSwitch;
using UI.UIMenus;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ItemsSelection : MonoBehaviour
    {
        /// <summary>
        /// Paired by index with views; a click on buttons[i] opens or closes views[i], so both
        /// lists need the same length.
        /// </summary>
        [SerializeField] private List<Button> buttons = new List<Button>();
        [SerializeField] private List<GameObject> views = new List<GameObject>();
        
        [Space]
        [SerializeField] private GameObject groupsParent;
        private GameObject _currentView;
        /// <summary>
        /// Spacing between grid cells, used both across and down by the classes that build the item
        /// grids.
        /// </summary>
        public const float ITEM_OFFSET = 140;
        public const float VIEW_WIDTH = 450;
        /// <summary>
        /// Declared as float, so an int count divided by it keeps its fraction before rounding up,
        /// e.g. 94 / 3 = 31.33.
        /// </summary>
        public const float ITEMS_IN_ROW = 3;
        /// <summary>
        /// True while the panel shrinks after a close; clicks are ignored until the scale tween's
        /// OnComplete clears it.
        /// </summary>
        private bool _changeBlocked;
        
        private const float ACTIVE_VIEW_SCALE = 1;
        private const float TWEEN_TIME = 0.25f;

        [Space]
        [SerializeField] private Color activeButtonColor;
        [Space]
        [SerializeField] private Color normalButtonColor;
        [SerializeField] private Color darkActiveButtonColor;
        [SerializeField] private Color darkNormalButtonColor;
        private ThemeSwitchButton.Theme _currentTheme;

        private void Awake()
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                // Copies the loop index so each listener keeps its own value; capturing i would
                // leave every listener reading buttons.Count and going out of range.
                int currentId = i;
                buttons[i].onClick.AddListener(() =>
                {
                    SetActiveButton(buttons[currentId]);
                    SetViewActive(views[currentId]);
                });
            }

            LeftUIMenu.OnShopClosed += TurnOffMenu;
            ThemeSwitchButton.OnThemeSwitched += SetTheme;
        }

        private void SetTheme(ThemeSwitchButton.Theme theme)
        {
            _currentTheme = theme;
        }

        private void SetViewActive(GameObject activeView)
        {
            if (_changeBlocked)
                return;
            
            // Clicking the open tab's button again toggles it: an active view closes with the
            // shrink animation, and an already closed one grows back from zero scale.
            if (_currentView == activeView)
            {
                activeView.transform.DOComplete();
                if (activeView.activeSelf)
                {
                    TurnOffCurrentView();
                    return;
                }
                
                groupsParent.transform.localScale = Vector3.zero;
                groupsParent.transform.DOScale(ACTIVE_VIEW_SCALE, TWEEN_TIME);
                ToggleView(activeView);
                return;
            }

            // A different view was chosen: show the panel, finish any running tween so the new
            // scale tween starts clean, then activate only the chosen view and its parent.
            groupsParent.SetActive(true);
            groupsParent.transform.DOComplete();
            groupsParent.transform.DOScale(ACTIVE_VIEW_SCALE, TWEEN_TIME);
            _currentView = activeView;
            foreach (GameObject view in views)
            {
                view.SetActive(activeView == view);
                view.transform.parent.gameObject.SetActive(view.activeSelf);
            }
        }

        private void TurnOffCurrentView()
        {
            _changeBlocked = true;
            groupsParent.transform.DOComplete();
            // The view is deactivated only after the shrink finishes, so the animation stays
            // visible; _currentView is kept so the same button can reopen it.
            groupsParent.transform.DOScale(0, TWEEN_TIME).OnComplete(() =>
            {
                _changeBlocked = false;
                if (_currentView != null && _currentView.activeSelf) ToggleView(_currentView);
            });
        }

        private void TurnOffMenu()
        {
            TurnOffCurrentView();

            foreach (Button button in buttons)
            {
                button.image.color = _currentTheme == ThemeSwitchButton.Theme.Default
                    ? normalButtonColor
                    : darkNormalButtonColor;
            }
        }

        private void ToggleView(GameObject view)
        {
            if (view == null)
                return;
            
            // Flips the view, and its parent and groupsParent follow its new state, so closing the
            // view hides the whole panel.
            view.SetActive(!view.activeSelf);
            view.transform.parent.gameObject.SetActive(view.activeSelf);
            groupsParent.SetActive(view.activeSelf);
        }

        private void SetActiveButton(Button currentButton)
        {
            if (_changeBlocked)
                return;

            // Toggles the clicked button: the theme's normal color becomes active, and any other
            // color falls back to normal, including an active color left over from the other
            // theme.
            if (_currentTheme == ThemeSwitchButton.Theme.Default)
                currentButton.image.color = currentButton.image.color == normalButtonColor ? activeButtonColor : normalButtonColor;
            else
                currentButton.image.color = currentButton.image.color == darkNormalButtonColor ? darkActiveButtonColor : darkNormalButtonColor;
            
            IEnumerable<Button> oldButtons = buttons.Where(button => button != currentButton);
            foreach (Button oldButton in oldButtons)
            {
                oldButton.image.color = _currentTheme == ThemeSwitchButton.Theme.Default
                    ? normalButtonColor
                    : darkNormalButtonColor;
            }
        }

        private void OnDestroy()
        {
            LeftUIMenu.OnShopClosed -= TurnOffMenu;
            ThemeSwitchButton.OnThemeSwitched -= SetTheme;
        }
    }
}
