using System;
using System.IO;
using GeneralSystems;
using LeTai.Asset.TranslucentImage;
using TMPro;
using UI.MainMenu;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        private static float Scale(TestGame game, string name) => game.Find(name).transform.localScale.x;

        [Fact]
        public void PlayClosesTheMenuItsButtonOrEscapeReopensItItsPanelsOpenOneAtATimeAndExitQuits()
        {
            using var game = new TestGame();
            var opened = 0;
            // Counts menu openings. The menu button and Escape each open it once, giving 2.
            MainMenuUI.OnBeforeMenuOpened += () => opened++;
            game.Click("playButton");
            game.Wait(0.3f);
            Assert.Equal(GameState.Placing, GameManager.CurrentState);

            game.Click("openMenuButton");
            game.Wait(0.5f);
            Assert.Equal(GameState.MainMenu, GameManager.CurrentState);
            game.Click("playButton");
            game.Wait(0.3f);
            EngineHost.PressKey(KeyCode.Escape);
            game.Step(3);
            Assert.Equal(GameState.MainMenu, GameManager.CurrentState);
            Assert.Equal(2, opened);

            game.Click("openSettingsButton");
            game.Wait(0.5f);
            game.Click("openCreditsButton");
            game.Wait(0.5f);
            // Opening credits shrinks settings to scale 0, so only one panel is open at a time.
            Assert.Equal(0, Scale(game, "settingsPanel"));
            Assert.Equal(1, Scale(game, "creditsPanel"));

            game.Click("closeCreditsButton");
            game.Wait(0.5f);
            Assert.Equal(0, Scale(game, "creditsPanel"));
            // With the other panels closed, the demo panel sits at scale 0.75.
            Assert.Equal(0.75f, Scale(game, "demoPanel"), 3);
            game.Click("playButton");
            Assert.True(Player.Scene.GameCanvas.enabled);

            game.Click("exitButton");
            // Exit only sets QuitRequested here, so the test process keeps running.
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void LanguagesAndResolutionsStepAndStopAtTheEnds()
        {
            using var game = new TestGame();
            var language = game.Find("languageText").GetComponent<TextMeshProUGUI>();
            var resolution = game.Find("resolutionText").GetComponent<TextMeshProUGUI>();
            game.Click("previousLanguageButton");
            // Stepping stops at either end, so the surplus clicks change nothing.
            for (var i = 0; i < 12; i++) game.Click("nextLanguageButton");
            Assert.Equal("Italiano", language.text);

            for (var i = 0; i < 2; i++) game.Click("nextResolutionButton");
            // Two nexts reach a width of 2560. Five previous steps stop at 1280x720, and that
            // choice survives a restart.
            Assert.Equal(2560, Screen.width);
            for (var i = 0; i < 5; i++) game.Click("previousResolutionButton");
            Assert.Equal("1280x720", resolution.text);
            game.Restart();
            Assert.Equal("1280x720", game.Find("resolutionText").GetComponent<TextMeshProUGUI>().text);
        }

        [Fact]
        public void TogglesTakeEffectAndShowTheLoadedValues()
        {
            using var game = new TestGame();
            // Each toggle is clicked once to turn it off. Full screen and vSync take effect at
            // once.
            foreach (var toggle in new[] { "fullScreenToggle", "vSyncToggle", "tipsToggle", "hideTallObjectsToggle" }) game.Click(toggle);
            Assert.False(Screen.fullScreen);
            Assert.Equal(0, QualitySettings.vSyncCount);

            game.Restart();
            game.Step(3);
            foreach (var toggle in new[] { "vSyncToggle", "tipsToggle", "hideTallObjectsToggle" })
                Assert.False(game.Find(toggle).GetComponent<Toggle>().isOn);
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
            // The stub's default spriteBlending is 0.65, so 0.7 shows that the theme set it.
            Assert.Equal(0.7f, game.Find("menuBlur").GetComponent<TranslucentImage>().spriteBlending);

            game.Click("playButton");
            game.Wait(0.3f);
            // Two shop clicks followed by the tab click open the furniture tab, as in the
            // furniture tests.
            foreach (var button in new[] { "shopButton", "shopButton", "furnitureTabButton" })
            {
                game.Click(button);
                game.Wait(0.3f);
            }
            // The selected tab and an unselected tab get different theme colours.
            Assert.Equal(new Color(0.2f, 0.4f, 0.6f, 1f), game.Find("furnitureTabButton").GetComponent<Image>().color);
            Assert.Equal(new Color(0.3f, 0.3f, 0.35f, 1f), game.Find("floorsTabButton").GetComponent<Image>().color);

            game.Click("themeSwitchButton");
            game.Wait(0.3f);
            Assert.Equal(light, panel.color);
        }

        [Fact]
        public void TipsShowOnEventsHideAfterTwentySecondsAndCanBeTurnedOff()
        {
            using var game = new TestGame();
            Assert.NotNull(game.Find("cameraTip"));
            // Tips hide after twenty seconds, and 21 leaves one second of margin.
            game.Wait(21);
            Assert.Null(game.Find("cameraTip"));
            game.Click("playButton");
            game.Wait(1);
            Assert.NotNull(game.Find("cameraTip"));

            game.Take("furniture", "chair");
            Assert.NotNull(game.Find("placingTip"));
            game.ClickAt(new Vector3(1, 0, 1));
            game.ClickAt(new Vector3(1, 0.5f, 1));
            Assert.NotNull(game.Find("interactionTip"));
            EngineHost.PressKey(KeyCode.Escape);
            game.Click("wallsTabButton");
            game.Click("wallItem7");
            Assert.NotNull(game.Find("paintTip"));

            // Turning tips off hides the tip shown now and blocks the tips of later events.
            game.Click("tipsToggle");
            Assert.Null(game.Find("paintTip"));
            GameManager.UpdateGameState(GameState.Placing);
            game.Step();
            Assert.Null(game.Find("cameraTip"));
        }

        [Fact]
        public void PromoWindowOpensHighlightsOnHoverAndCloses()
        {
            using var game = new TestGame();
            game.Click("showPromoButton");
            var closeText = game.Find("promoCloseButtonText").GetComponent<TextMeshProUGUI>();
            var baseColor = closeText.color;
            // Hovering whitens the close text. Moving to another button restores its colour.
            EngineHost.Hover("promoCloseButton");
            game.Wait(0.3f);
            Assert.Equal(Color.white, closeText.color);
            EngineHost.Hover("wishlistButton");
            game.Wait(0.3f);
            Assert.Equal(baseColor, closeText.color);
            Assert.Equal(0.5f, game.Find("wishlistHighlight").GetComponent<CanvasGroup>().alpha);

            var output = new StringWriter();
            var stdout = Console.Out;
            // Both buttons write the store page address to the console. Splitting the captured
            // text and subtracting 1 counts its occurrences, which should be 2.
            Console.SetOut(output);
            game.Click("wishlistButton");
            game.Click("storePageButton");
            Console.SetOut(stdout);
            Assert.Equal(2, output.ToString().Split("store.steampowered.com/app/2628230/").Length - 1);

            game.Click("promoCloseButton");
            game.Wait(0.3f);
            Assert.Null(game.Find("promoWindow"));
        }
    }
}
