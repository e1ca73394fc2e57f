/*
 * Builds the main menu on its own canvas. It makes a themed panel with a blur layer and a title,
 * four panels hidden at zero scale, three news panels and a DLC panel, and hands them all to
 * MainMenuUI with their open and close buttons. Options gets language and resolution buttons and
 * four toggles, and a theme button swaps a sun icon for a moon icon. TipsManager gets four tips
 * with only the camera tip showing, and a promo window is wired and then hidden. MenuCanvas and
 * the panels stay in static fields because BuildSaving and BuildWorkshop add to the room-selection
 * and workshop panels; ClosedPanel and NewsPanel also need MenuPanel set first.
 */
using GeneralSystems;
using LeTai.Asset.TranslucentImage;
using UI;
using UI.ArcaneBlastPromo;
using UI.MainMenu;
using UI.ThemeSwitch;
using UI.Tips;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scene
    {
        public static Canvas MenuCanvas;
        public static RectTransform MenuPanel;
        public static RectTransform SettingsPanel;
        public static RectTransform RoomSelectionPanel;
        public static RectTransform WorkshopPanel;
        public static RectTransform CreditsPanel;

        /// <summary>
        /// This light and dark pair is used both ways. Panels are light with dark text by default
        /// and switch to dark panels with light text in the dark theme.
        /// </summary>
        private static readonly Color LightColor = new Color(0.95f, 0.95f, 0.95f, 1);
        private static readonly Color DarkColor = new Color(0.15f, 0.15f, 0.2f, 1);

        static partial void BuildMenu()
        {
            Add<GameManager>("gameManager");

            MenuCanvas = Add<Canvas>("menuCanvas");
            MenuPanel = Image("menuPanel", MenuCanvas.transform).rectTransform;
            Themed(MenuPanel.GetComponent<Image>());
            var blur = Add<TranslucentImage>("menuBlur", MenuPanel);
            // The switch returned by Set is kept and passed on, so both colour fields below land
            // on the same component.
            var blurSwitch = Set(blur.gameObject.AddComponent<BlurPanelThemeSwitch>(), "translucentImage", blur);
            Set(Set(blurSwitch, "defaultColor", Color.white), "darkThemeColor", DarkColor);
            var title = Text("menuTitle", MenuPanel, "Decorate your room");
            // Starts dark to match the light default panel, and the switch added next flips it to
            // light in the dark theme.
            title.color = DarkColor;
            Set(Set(title.gameObject.AddComponent<TextThemeColorSwitch>(), "defaultColor", DarkColor), "darkThemeColor", LightColor);

            // Hidden by zero scale rather than by deactivation, so these panels and their children
            // stay active and Look still lists them, at scale 0.
            SettingsPanel = ClosedPanel("settingsPanel");
            RoomSelectionPanel = ClosedPanel("roomSelectionPanel");
            WorkshopPanel = ClosedPanel("workshopPanel");
            CreditsPanel = ClosedPanel("creditsPanel");
            Text("creditsText", CreditsPanel, "Credits");

            // Order matters: MainMenuUI takes news[0], news[1] and news[2] as the video guide, new
            // update and demo panels, and the promo button goes on news[2].
            var news = new[] { NewsPanel("videoGuidePanel"), NewsPanel("newUpdatePanel"), NewsPanel("demoPanel") };
            var dlcPanel = Panel("dlcPanel", MenuCanvas.transform);
            // Moved 75 units down from its anchor.
            dlcPanel.anchoredPosition = new Vector2(0, -75);
            Button("storePageButton", dlcPanel).gameObject.AddComponent<SteamOverlayButton>();

            var menu = Obj("mainMenu").AddComponent<MainMenuUI>();
            Set(menu, "openMenuButton", Button("openMenuButton", Ui));
            var play = Button("playButton", MenuPanel);
            // Besides whatever MainMenuUI does with this button, pressing play enables the game
            // canvas.
            play.onClick.AddListener(() => GameCanvas.enabled = true);
            Set(menu, "playButton", play);
            // Each object name doubles as the MainMenuUI field name.
            foreach (var name in new[] { "openSettingsButton", "exitButton", "openRoomSelectionButton", "openWorkshopButton", "openCreditsButton" })
                Set(menu, name, Button(name, MenuPanel));
            Set(menu, "closeSettingsButton", Button("closeSettingsButton", SettingsPanel));
            Set(menu, "closeRoomSelectionButton", Button("closeRoomSelectionButton", RoomSelectionPanel));
            Set(menu, "closeWorkshopButton", Button("closeWorkshopButton", WorkshopPanel));
            Set(menu, "closeCreditsButton", Button("closeCreditsButton", CreditsPanel));
            Set(menu, "menuPanel", MenuPanel);
            Set(menu, "settingsPanel", SettingsPanel);
            Set(menu, "roomSelectionPanel", RoomSelectionPanel);
            Set(menu, "workshopPanel", WorkshopPanel);
            Set(menu, "creditsPanel", CreditsPanel);
            Set(menu, "videoGuidePanel", news[0]);
            Set(menu, "newUpdatePanel", news[1]);
            Set(menu, "demoPanel", news[2]);
            Set(menu, "dlcPanel", dlcPanel);
            Set(menu, "roomsScrollbar", Scrollbar("roomsScrollbar", RoomSelectionPanel));
            Set(menu, "creditsScrollbar", Scrollbar("creditsScrollbar", CreditsPanel));

            var options = SettingsPanel.gameObject.AddComponent<Options>();
            Set(options, "languageText", Text("languageText", SettingsPanel, "English"));
            // Field names lack the Button suffix that the object names carry: field nextLanguage
            // holds object nextLanguageButton.
            foreach (var name in new[] { "nextLanguage", "previousLanguage", "nextResolution", "previousResolution" })
                Set(options, name, Button(name + "Button", SettingsPanel));
            Set(options, "resolutionText", Text("resolutionText", SettingsPanel));
            foreach (var name in new[] { "fullScreenToggle", "vSyncToggle", "tipsToggle", "hideTallObjectsToggle" })
            {
                var toggle = Toggle(name, SettingsPanel);
                // All four toggles start on.
                toggle.isOn = true;
                Set(options, name, toggle);
            }

            var themeButton = Button("themeSwitchButton", Ui);
            themeButton.gameObject.AddComponent<ThemeSwitchButton>();
            var icon = Image("themeIcon", themeButton.transform);
            var swap = icon.gameObject.AddComponent<ImageThemeSpriteSwap>();
            // The starting sprite is the same one given as the default sprite, so the icon already
            // matches the light theme.
            icon.sprite = Placeholder("sunIcon");
            Set(Set(swap, "defaultSprite", icon.sprite), "darkSprite", Placeholder("moonIcon"));

            var tipsManager = Obj("tips").AddComponent<TipsManager>();
            var tips = new System.Collections.Generic.List<GameObject>();
            foreach (var name in new[] { "cameraTip", "placingTip", "paintTip", "interactionTip" })
            {
                var tip = Image(name, Ui).gameObject;
                Text(name + "Text", tip.transform, name);
                // Only the camera tip starts active; the other three start inactive.
                tip.SetActive(name == "cameraTip");
                Set(tipsManager, name, tip);
                tips.Add(tip);
            }
            Set(tipsManager, "allTips", tips);

            var promo = Image("promoWindow", MenuCanvas.transform).gameObject;
            var promoUi = promo.AddComponent<ArcaneBlastPromoUI>();
            Set(promoUi, "promoWindow", promo);
            var close = Button("promoCloseButton", promo.transform);
            // The true argument lets the search include inactive children when finding the label
            // to grey out.
            close.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).color = new Color(0.6f, 0.6f, 0.6f, 1);
            close.gameObject.AddComponent<CloseHoverButton>();
            Set(promoUi, "closeButton", close);
            var wishlist = Button("wishlistButton", promo.transform);
            var highlight = Image("wishlistHighlight", wishlist.transform).gameObject.AddComponent<CanvasGroup>();
            // Fully transparent, so the wishlist highlight is invisible at start.
            highlight.alpha = 0;
            Set(Set(wishlist.gameObject.AddComponent<WishlistButton>(), "button", wishlist), "canvasGroup", highlight);
            // The window is deactivated only after its components are attached and wired. The
            // showPromoButton on the demo panel calls ShowWindow.
            promo.SetActive(false);
            Button("showPromoButton", news[2]).onClick.AddListener(promoUi.ShowWindow);
        }

        /// <summary>
        /// Also sets the light colour directly, so the image already matches the default theme
        /// before the switch component acts.
        /// </summary>
        private static void Themed(Image image)
        {
            Set(Set(image.gameObject.AddComponent<ImageThemeColorSwitch>(), "defaultColor", LightColor), "darkThemeColor", DarkColor);
            image.color = LightColor;
        }

        /// <summary>
        /// Builds a themed panel under MenuPanel at zero scale, so it starts closed but still
        /// active.
        /// </summary>
        private static RectTransform ClosedPanel(string name)
        {
            var panel = Image(name, MenuPanel);
            Themed(panel);
            panel.transform.localScale = Vector3.zero;
            return panel.rectTransform;
        }

        /// <summary>
        /// News panels are visible at three-quarter size, unlike the zero-scaled closed panels.
        /// </summary>
        private static RectTransform NewsPanel(string name)
        {
            var panel = Panel(name, MenuPanel);
            panel.localScale = Vector3.one * 0.75f;
            return panel;
        }

        /// <summary>
        /// Makes a named 1 by 1 sprite with its pivot at the bottom-left corner. The name is what
        /// Look prints; SpriteName falls back to the size, here "1x1", only for unnamed sprites.
        /// </summary>
        private static Sprite Placeholder(string name)
        {
            var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            sprite.name = name;
            return sprite;
        }
    }
}
