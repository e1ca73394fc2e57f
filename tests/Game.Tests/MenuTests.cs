using GeneralSystems;
using LeTai.Asset.TranslucentImage;
using Localization;
using TMPro;
using UI.MainMenu;
using UI.Tips;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MenuTests : System.IDisposable
    {
        private string _events = "";

        private void Closed() => _events += "closed ";

        private void BeforeOpened() => _events += "before ";

        private void HideTall(bool isOn) => _events += "hide " + isOn;

        public void Dispose()
        {
            MainMenuUI.OnMenuClosed -= Closed;
            MainMenuUI.OnBeforeMenuOpened -= BeforeOpened;
            Options.OnHideTallObjectsPressed -= HideTall;
            LanguageManager.CurrentLanguage = Language.English;
            TipsManager.TipsAllowed = true;
            Options.hideTallObjects = true;
        }

        private static float Scale(TestGame game, string name) => game.Find(name).transform.localScale.x;

        private static void ClickAt(TestGame game, Vector3 world)
        {
            var cam = Player.Scene.GameCamera;
            var offset = world - cam.transform.position;
            EngineHost.SetMouse((Vector3.Dot(offset, cam.transform.right) / (cam.orthographicSize * Screen.width / Screen.height) + 1) / 2 * Screen.width,
                (Vector3.Dot(offset, cam.transform.up) / cam.orthographicSize + 1) / 2 * Screen.height);
            game.Step(2);
            EngineHost.PressMouseButton(0);
            game.Wait(0.3f);
        }

        [Fact]
        public void PlayClosesMenuAndMenuButtonOrEscapeReopensIt()
        {
            using var game = new TestGame();
            MainMenuUI.OnMenuClosed += Closed;
            MainMenuUI.OnBeforeMenuOpened += BeforeOpened;
            EngineHost.PressKey(KeyCode.Escape);
            game.Step(3);
            game.Click("playButton");
            Assert.Equal(GameState.MainMenu, GameManager.CurrentState);
            game.Wait(0.3f);
            Assert.Equal(GameState.Placing, GameManager.CurrentState);
            Assert.False(MainMenuUI.menuOpened);

            game.Click("openMenuButton");
            game.Wait(0.5f);
            Assert.Equal(GameState.MainMenu, GameManager.CurrentState);
            Assert.Equal(0, game.Find("menuPanel").transform.position.x);

            game.Click("playButton");
            game.Wait(0.3f);
            EngineHost.PressKey(KeyCode.Escape);
            game.Step(3);
            Assert.Equal("closed before closed before ", _events);
            Assert.Equal(GameState.MainMenu, GameManager.CurrentState);
            Assert.True(MainMenuUI.menuOpened);
        }

        [Fact]
        public void PanelsOpenOneAtATimeAndExitQuits()
        {
            using var game = new TestGame();
            game.Click("openSettingsButton");
            game.Wait(0.5f);
            Assert.Equal(1, Scale(game, "settingsPanel"));
            Assert.Equal(0, Scale(game, "videoGuidePanel"));

            game.Click("openCreditsButton");
            game.Wait(0.5f);
            Assert.Equal(0, Scale(game, "settingsPanel"));
            Assert.Equal(1, Scale(game, "creditsPanel"));

            game.Click("closeCreditsButton");
            game.Wait(0.5f);
            Assert.Equal(0, Scale(game, "creditsPanel"));
            Assert.Equal(0.75f, Scale(game, "demoPanel"), 3);

            game.Click("exitButton");
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void LanguagesAndResolutionsStepAndStopAtTheEnds()
        {
            using var game = new TestGame();
            var language = game.Find("languageText").GetComponent<TextMeshProUGUI>();
            var resolution = game.Find("resolutionText").GetComponent<TextMeshProUGUI>();
            game.Click("previousLanguageButton");
            Assert.Equal(Language.English, LanguageManager.CurrentLanguage);
            for (var i = 0; i < 12; i++) game.Click("nextLanguageButton");
            Assert.Equal("Italiano", language.text);
            Assert.Equal(Language.Italian, LanguageManager.CurrentLanguage);
            for (var i = 0; i < 11; i++) game.Click("previousLanguageButton");
            Assert.Equal("English", language.text);

            for (var i = 0; i < 2; i++) game.Click("nextResolutionButton");
            Assert.Equal("2560x1440", resolution.text);
            Assert.Equal(2560, Screen.width);
            for (var i = 0; i < 5; i++) game.Click("previousResolutionButton");
            Assert.Equal("1280x720", resolution.text);
            Assert.Equal(720, Screen.height);
        }

        [Fact]
        public void TogglesTakeEffectAndShowTheLoadedValues()
        {
            using var game = new TestGame();
            Options.OnHideTallObjectsPressed += HideTall;
            game.Step(3);
            for (var i = 0; i < 8; i++) game.Click("nextLanguageButton");
            foreach (var toggle in new[] { "fullScreenToggle", "vSyncToggle", "tipsToggle", "hideTallObjectsToggle" }) game.Click(toggle);
            Assert.False(Screen.fullScreen);
            Assert.Equal(0, QualitySettings.vSyncCount);
            Assert.False(TipsManager.TipsAllowed);
            Assert.Equal("hide False", _events);

            game.Restart();
            game.Step(3);
            Assert.Equal("Polski", game.Find("languageText").GetComponent<TextMeshProUGUI>().text);
            foreach (var toggle in new[] { "vSyncToggle", "tipsToggle", "hideTallObjectsToggle" })
                Assert.False(game.Find(toggle).GetComponent<Toggle>().isOn);
        }

        [Fact]
        public void MessagesShowInTheCurrentLanguageAndFollowItsChanges()
        {
            using var game = new TestGame();
            game.Click("openWorkshopButton");
            game.Click("wallpaperTabButton");
            game.Click("wallpaperUploadButton");
            var text = game.Find("uploadErrorText").GetComponent<TextMeshProUGUI>();
            Assert.Equal("Enter a title", text.text);
            game.Click("nextLanguageButton");
            Assert.Equal("Gib einen Titel ein", text.text);
        }

        [Fact]
        public void ThemeSwitchRecoloursTheSwitchers()
        {
            using var game = new TestGame();
            var panel = game.Find("menuPanel").GetComponent<Image>();
            var light = panel.color;
            game.Click("themeSwitchButton");
            game.Wait(0.3f);
            Assert.NotEqual(light, panel.color);
            Assert.Equal("moonIcon", game.Find("themeIcon").GetComponent<Image>().sprite.name);
            Assert.Equal(0.7f, game.Find("menuBlur").GetComponent<TranslucentImage>().spriteBlending);

            game.Click("playButton");
            game.Wait(0.3f);
            foreach (var button in new[] { "shopButton", "shopButton", "shopButton", "furnitureTabButton" })
            {
            game.Click(button);
            game.Wait(0.3f);
            }
            Assert.Equal(new Color(0.2f, 0.4f, 0.6f, 1f), game.Find("furnitureTabButton").GetComponent<Image>().color);
            Assert.Equal(new Color(0.3f, 0.3f, 0.35f, 1f), game.Find("floorsTabButton").GetComponent<Image>().color);

            game.Click("themeSwitchButton");
            game.Wait(0.3f);
            Assert.Equal(light, panel.color);
            Assert.Equal("sunIcon", game.Find("themeIcon").GetComponent<Image>().sprite.name);
        }

        [Fact]
        public void TipsShowOnEventsHideAfterTwentySecondsAndCanBeTurnedOff()
        {
            using var game = new TestGame();
            Assert.NotNull(game.Find("cameraTip"));
            game.Wait(21);
            Assert.Null(game.Find("cameraTip"));

            game.Click("playButton");
            game.Wait(1);
            Assert.NotNull(game.Find("cameraTip"));

            game.Click("shopButton");
            game.Click("furnitureTabButton");
            game.Click("chairItem");
            Assert.NotNull(game.Find("placingTip"));
            Assert.Null(game.Find("cameraTip"));
            ClickAt(game, new Vector3(1, 0, 1));
            ClickAt(game, new Vector3(1, 0.5f, 1));
            Assert.NotNull(game.Find("interactionTip"));
            EngineHost.PressKey(KeyCode.Escape);
            game.Step(2);
            Assert.NotNull(game.Find("cameraTip"));
            game.Click("wallsTabButton");
            game.Click("wallItem7");
            Assert.NotNull(game.Find("paintTip"));

            game.Click("tipsToggle");
            Assert.Null(game.Find("cameraTip"));
            GameManager.UpdateGameState(GameState.Placing);
            game.Step();
            Assert.Null(game.Find("cameraTip"));
        }

        [Fact]
        public void PromoWindowOpensHighlightsOnHoverAndCloses()
        {
            using var game = new TestGame();
            game.Click("showPromoButton");
            Assert.NotNull(game.Find("promoWindow"));

            var closeText = game.Find("promoCloseButtonText").GetComponent<TextMeshProUGUI>();
            var baseColor = closeText.color;
            EngineHost.Hover("promoCloseButton");
            game.Wait(0.3f);
            Assert.Equal(Color.white, closeText.color);
            EngineHost.Hover("wishlistButton");
            game.Wait(0.3f);
            Assert.Equal(baseColor, closeText.color);
            Assert.Equal(0.5f, game.Find("wishlistHighlight").GetComponent<CanvasGroup>().alpha);

            var output = new System.IO.StringWriter();
            var stdout = System.Console.Out;
            System.Console.SetOut(output);
            try
            {
                game.Click("wishlistButton");
                game.Click("storePageButton");
            }
            finally
            {
                System.Console.SetOut(stdout);
            }
            Assert.Equal(2, output.ToString().Split("[Steam overlay] https://store.steampowered.com/app/2628230/Arcane_Blast/").Length - 1);

            game.Click("promoCloseButton");
            game.Wait(0.3f);
            Assert.Null(game.Find("promoWindow"));
        }
    }
}
