/*
 * Drives the in-game main menu. The menu panel slides in when the game state becomes MainMenu and
 * slides out when Play is pressed, and at most one of four sub-panels (settings, room selection,
 * workshop, credits) is shown at a time using scale tweens. Escape and the menu button both raise
 * OnBeforeMenuOpened. RoomsSelectionManager answers by capturing a screenshot and raising
 * OnScreenShotUpdated, which sets the MainMenu state, and that state change calls OpenMenu. The
 * news panels and DLC banner are shown while no sub-panel is open and hidden otherwise. The open
 * flags and static menuOpened keep the toggles and the Escape check consistent.
 */
using System;
using DG.Tweening;
using GeneralSystems;
using Placing;
using Saving;
using UI.Tips;
using UnityEngine;
using UnityEngine.UI;

namespace UI.MainMenu
{
    public class MainMenuUI : MonoBehaviour
    {
        [SerializeField] private Button openMenuButton;
        [SerializeField] private Button playButton;
        [SerializeField] private Button openSettingsButton;
        [SerializeField] private Button closeSettingsButton;
        [SerializeField] private Button exitButton;
        [SerializeField] private Button openRoomSelectionButton;
        [SerializeField] private Button closeRoomSelectionButton;
        [SerializeField] private Button openWorkshopButton;
        [SerializeField] private Button closeWorkshopButton;
        [SerializeField] private Button openCreditsButton;
        [SerializeField] private Button closeCreditsButton;
        
        [SerializeField] private RectTransform menuPanel;
        [SerializeField] private RectTransform settingsPanel;
        [SerializeField] private RectTransform roomSelectionPanel;
        [SerializeField] private RectTransform workshopPanel;
        [SerializeField] private RectTransform creditsPanel;
        [SerializeField] private RectTransform videoGuidePanel;
        [SerializeField] private RectTransform newUpdatePanel;
        [SerializeField] private RectTransform demoPanel;
        [SerializeField] private RectTransform dlcPanel;

        [SerializeField] private Scrollbar roomsScrollbar;
        [SerializeField] private Scrollbar creditsScrollbar;

        /// <summary>
        /// Scale tweens overshoot to EXTRA_SCALE over TWEEN_TIME, then settle to NORMAL_SCALE over
        /// EXTRA_SCALE_TIME; news panels use the 0.8 then 0.75 pair instead.
        /// </summary>
        private const float EXTRA_SCALE = 1.1f;
        private const float NORMAL_SCALE = 1f;
        private const float TWEEN_TIME = 0.25f;
        private const float EXTRA_SCALE_TIME = 0.1f;
        private const float NEWS_EXTRA_SCALE = 0.8f;
        private const float NEWS_NORMAL_SCALE = 0.75f;
        /// <summary>
        /// Y targets for the DLC banner; CloseMenu also reuses DLC_CLOSED_HEIGHT as the x position
        /// the menu panel slides to.
        /// </summary>
        private const float DLC_OPEN_HEIGHT = -75;
        private const float DLC_CLOSED_HEIGHT = -500;
        private const float DLC_OPEN_TIME = 1f;
        
        /// <summary>
        /// Set by OpenMenu and cleared by CloseMenu; while it is true, Escape cannot reopen the
        /// menu.
        /// </summary>
        public static bool menuOpened;

        public static event Action OnMenuClosed;
        public static event Action OnMenuOpened;
        public static event Action OnBeforeMenuOpened;
        public static event Action OnRoomsOpened;

        /// <summary>
        /// Each flag records whether its sub-panel was last opened, so the matching toggle button
        /// knows whether to open or close it.
        /// </summary>
        private bool _settingsOpened;
        private bool _roomSelectionOpened;
        private bool _workshopOpened;
        private bool _creditsOpened;
        
        private void Awake()
        {
            exitButton.onClick.AddListener(Exit);
            openMenuButton.onClick.AddListener(ChangeStateToMainMenu);
            // Play only closes the menu; the game state returns to Placing once the slide-out
            // finishes.
            playButton.onClick.AddListener(CloseMenu);

            // Open buttons toggle their panel, while close buttons always close it.
            openSettingsButton.onClick.AddListener(ToggleSettings);
            closeSettingsButton.onClick.AddListener(CloseSettings);
            
            openRoomSelectionButton.onClick.AddListener(ToggleRoomSelection);
            closeRoomSelectionButton.onClick.AddListener(CloseRoomSelection);
            
            openWorkshopButton.onClick.AddListener(ToggleWorkshop);
            closeWorkshopButton.onClick.AddListener(CloseWorkshop);
            
            openCreditsButton.onClick.AddListener(ToggleCredits);
            closeCreditsButton.onClick.AddListener(CloseCredits);
            
            GameManager.OnGameStateChanged += OpenMenuOnGameStateChanged;
            // Choosing a save slot closes the room list.
            SaveManager.OnSaveSlotChanged += CloseRoomSelection;
            // Completes the menu-button path: once the screenshot is stored, the state switches to
            // MainMenu.
            RoomsSelectionManager.OnScreenShotUpdated += ChangeStateToMainMenuAfterScreenshot;
        }

        private void OpenMenuOnGameStateChanged(GameState state)
        {
            // Only MainMenu opens the menu here; closing is driven by CloseMenu itself.
            if (state == GameState.MainMenu)
            {
                OpenMenu();
            }
        }

        private void Update()
        {
            // Escape opens the menu only when no hover, selection or wall or floor painting is
            // active, the menu is not already open, and the game is neither screenshotting nor
            // already in MainMenu.
            if (Input.GetKeyDown(KeyCode.Escape) && !PlacingObjects.isHoveringObject && !ObjectSelecting.objectSelected && !RoomCustomization.WallsPainting.PaintingWallsActive && !RoomCustomization.FloorPainting.PaintingFloorsActive && !menuOpened && GameManager.CurrentState != GameState.Screenshotting  && GameManager.CurrentState != GameState.MainMenu)
            {
                // Raised before the state change, so RoomsSelectionManager starts its screenshot
                // coroutine first; that coroutine later raises OnScreenShotUpdated, which requests
                // MainMenu again.
                OnBeforeMenuOpened?.Invoke();

                GameManager.UpdateGameState(GameState.MainMenu);
            }
        }
        
        private void OpenMenu()
        {
            menuOpened = true;

            // DOComplete ends any running slide on the panel at its end value first, so the new
            // slide does not compete with an unfinished one.
            menuPanel.DOComplete();
            menuPanel.DOMoveX(0, TWEEN_TIME);
            
            dlcPanel.DOComplete();
            // The banner is snapped down to -500 so the bounce in ShowNews always rises from there
            // to -75.
            dlcPanel.anchoredPosition = new Vector2(dlcPanel.anchoredPosition.x, DLC_CLOSED_HEIGHT);

            ShowNews();
            
            OnMenuOpened?.Invoke();
        }

        private void ChangeStateToMainMenu()
        {
            // Unlike Escape, the menu button sets no state itself; the menu opens only after the
            // screenshot subscriber raises OnScreenShotUpdated.
            OnBeforeMenuOpened?.Invoke();
        }

        private void ChangeStateToMainMenuAfterScreenshot()
        {
            GameManager.UpdateGameState(GameState.MainMenu);
        }

        private void CloseMenu()
        {
            menuOpened = false;

            menuPanel.DOComplete();
            // The Placing state and OnMenuClosed wait for the 0.25 s slide to end, so listeners
            // see the panel already off screen.
            menuPanel.DOMoveX(DLC_CLOSED_HEIGHT, TWEEN_TIME).OnComplete(() =>
            {
                GameManager.UpdateGameState(GameState.Placing);
                OnMenuClosed?.Invoke();
            });
            
            // Each close calls ShowNews, so HideNews must come last to kill those tweens and keep
            // the news hidden during play.
            CloseSettings();
            CloseRoomSelection();
            CloseWorkshop();
            CloseCredits();

            HideNews();
        }

        private void ToggleSettings()
        {
            if (_settingsOpened)
            {
                CloseSettings();
            }
            else
            {
                OpenSettings();
            }
        }

        private void OpenSettings()
        {
            // Opening one sub-panel closes the other three, so at most one stays visible; the
            // ShowNews calls made by those closes are cancelled by the HideNews that follows.
            CloseRoomSelection();
            CloseWorkshop();
            CloseCredits();
            
            HideNews();
            
            _settingsOpened = true;

            // DOKill drops any pending tween along with its OnComplete, so an interrupted open
            // cannot rescale a panel that is now closing.
            settingsPanel.transform.DOKill();
            // Pop effect: grows to 1.1 over 0.25 s, then settles to 1 over 0.1 s.
            settingsPanel.transform.DOScale(EXTRA_SCALE, TWEEN_TIME).OnComplete(() =>
            {
                settingsPanel.transform.DOScale(NORMAL_SCALE, EXTRA_SCALE_TIME);
            });
        }

        private void CloseSettings()
        {
            // Closing a sub-panel brings the news back, since no other sub-panel can be open at
            // the same time.
            ShowNews();
            
            _settingsOpened = false;
            
            settingsPanel.transform.DOKill();
            settingsPanel.transform.DOScale(0, TWEEN_TIME);
        }

        private void ToggleRoomSelection()
        {
            if (_roomSelectionOpened)
            {
                CloseRoomSelection();
            }
            else
            {
                OpenRoomSelection();
            }
        }

        private void OpenRoomSelection()
        {
            // Lets listeners such as RoomsSelectionManager refresh the current slot's date before
            // the panel appears.
            OnRoomsOpened?.Invoke();
            CloseSettings();
            CloseWorkshop();
            CloseCredits();
            
            HideNews();
            
            _roomSelectionOpened = true;

            roomSelectionPanel.transform.DOKill();
            roomSelectionPanel.transform.DOScale(EXTRA_SCALE, TWEEN_TIME).OnComplete(() =>
            {
                // The scrollbar is reset to 1 and re-enabled only after the pop finishes, so it
                // stays inactive while the panel is still scaling.
                roomSelectionPanel.transform.DOScale(NORMAL_SCALE, EXTRA_SCALE_TIME).OnComplete(() =>
                {
                    roomsScrollbar.value = 1;
                    roomsScrollbar.enabled = true;
                });
            });
        }

        private void CloseRoomSelection()
        {
            ShowNews();
            
            _roomSelectionOpened = false;
            // Disabled immediately so the shrinking list cannot be scrolled; its value is reset to
            // 1 after the shrink, so the next open starts from the same position.
            roomsScrollbar.enabled = false;

            roomSelectionPanel.transform.DOKill();
            roomSelectionPanel.transform.DOScale(0, TWEEN_TIME).OnComplete(() =>
            {
                roomsScrollbar.value = 1;
            });
        }

        private void ToggleWorkshop()
        {
            if (_workshopOpened)
            {
                CloseWorkshop();
            }
            else
            {
                OpenWorkshop();
            }
        }

        private void OpenWorkshop()
        {
            CloseRoomSelection();
            CloseSettings();
            CloseCredits();
            
            HideNews();
            
            _workshopOpened = true;
            
            workshopPanel.transform.DOKill();
            workshopPanel.transform.DOScale(EXTRA_SCALE, TWEEN_TIME).OnComplete(() =>
            {
                workshopPanel.transform.DOScale(NORMAL_SCALE, EXTRA_SCALE_TIME);
            });
        }

        private void CloseWorkshop()
        {
            ShowNews();
            
            _workshopOpened = false;

            workshopPanel.transform.DOKill();
            workshopPanel.transform.DOScale(0, TWEEN_TIME);
        }

        private void ToggleCredits()
        {
            if (_creditsOpened)
            {
                CloseCredits();
            }
            else
            {
                OpenCredits();
            }
        }

        private void OpenCredits()
        {
            CloseSettings();
            CloseRoomSelection();
            CloseWorkshop();
            
            HideNews();

            _creditsOpened = true;
            
            creditsPanel.transform.DOKill();
            // Uses the same pop and scrollbar handling as the room list.
            creditsPanel.transform.DOScale(EXTRA_SCALE, TWEEN_TIME).OnComplete(() =>
            {
                creditsPanel.transform.DOScale(NORMAL_SCALE, EXTRA_SCALE_TIME).OnComplete(() =>
                {
                    creditsScrollbar.value = 1;
                    creditsScrollbar.enabled = true;
                });
            });
        }

        private void CloseCredits()
        {
            ShowNews();
            
            _creditsOpened = false;
            creditsScrollbar.enabled = false;
            
            creditsPanel.transform.DOKill();
            creditsPanel.transform.DOScale(0, TWEEN_TIME).OnComplete(() =>
            {
                creditsScrollbar.value = 1;
            });
        }

        private void ShowNews()
        {
            ShowNewsPanel(videoGuidePanel);
            ShowNewsPanel(newUpdatePanel);
            ShowNewsPanel(demoPanel);
            
            // Bounces the DLC banner up to y -75 over 1 s; HideNews kills this tween if a
            // sub-panel opens before it ends.
            dlcPanel.DOMoveY(DLC_OPEN_HEIGHT, DLC_OPEN_TIME).SetEase(Ease.OutBounce);
        }

        private void ShowNewsPanel(RectTransform rectTransform)
        {
            rectTransform.DOKill();
            rectTransform.DOScale(NEWS_EXTRA_SCALE, TWEEN_TIME).OnComplete(() =>
            {
                rectTransform.DOScale(NEWS_NORMAL_SCALE, EXTRA_SCALE_TIME);
            });
        }
        
        private void HideNews()
        {
            HideNewsPanel(videoGuidePanel);
            HideNewsPanel(newUpdatePanel);
            HideNewsPanel(demoPanel);
            
            dlcPanel.DOKill();
            // Hiding uses the short TWEEN_TIME instead of the 1 s bounce, so the banner drops to
            // -500 in step with the panel scale tweens.
            dlcPanel.DOMoveY(DLC_CLOSED_HEIGHT, TWEEN_TIME);
        }

        private void HideNewsPanel(RectTransform rectTransform)
        {
            rectTransform.DOKill();
            rectTransform.DOScale(0, TWEEN_TIME);
        }
        
        private void Exit()
        {
            // Application.Quit has no effect inside the Unity editor.
            Application.Quit();
        }

        private void OnDestroy()
        {
            // These static events outlive this object, so its handlers must be removed here.
            GameManager.OnGameStateChanged -= OpenMenuOnGameStateChanged;
            SaveManager.OnSaveSlotChanged -= CloseRoomSelection;
            RoomsSelectionManager.OnScreenShotUpdated -= ChangeStateToMainMenuAfterScreenshot;
        }
    }
}
