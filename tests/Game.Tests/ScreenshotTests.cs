/*
 * Covers screenshot mode and the tweet flow. The first test saves a capture to the desktop folder
 * under the temporary home and leaves the mode with Escape; the second runs PIN authorisation,
 * posting, restart and log out. The PIN can only be read from console output, so the second test
 * redirects Console.Out for its whole run and restores it in finally. Active and Message look
 * objects up by name, and a null from Find counts as hidden.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using GeneralSystems;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ScreenshotTests
    {
        private static bool Active(TestGame game, string name) => game.Find(name) != null;

        private static string Message(TestGame game) => game.Find("twitterMessage").GetComponent<TextMeshProUGUI>().text;

        [Fact]
        public void ScreenshotModeSavesAPngToTheDesktopAndEscapeLeavesIt()
        {
            using var game = new TestGame();
            game.Click("playButton");
            game.Wait(0.5f);
            game.Click("screenshotModeButton");
            Assert.Equal(GameState.Screenshotting, GameManager.CurrentState);

            game.Click("takeScreenshotButton");
            game.Step();
            var file = Assert.Single(Directory.GetFiles(Path.Combine(game.Folder, "home", "Desktop")));
            // The file name is the prefix, then the date, then the time with dashes and
            // milliseconds, then .png.
            Assert.Matches(@"MDS_\d{4}-\d\d-\d\d \d\d-\d\d-\d\d-\d{3}\.png$", file);
            var png = new Texture2D(2, 2);
            png.LoadImage(File.ReadAllBytes(file));
            // The capture has the full screen size, and the game canvas is shown again once it is
            // taken.
            Assert.Equal((Screen.width, Screen.height), (png.width, png.height));
            Assert.True(Scene.GameCanvas.enabled);
            game.Wait(1f);
            // A second later the saved label must still be more than half opaque.
            Assert.True(game.Find("screenshotSavedLabel").GetComponent<TextMeshProUGUI>().color.a > 0.5f);

            var camera = Scene.GameCamera.transform.position;
            game.Click("twitterOpenButton");
            // Holding W for twenty frames while the tweet panel is open must leave the camera
            // where it was.
            EngineHost.HoldKey(KeyCode.W);
            game.Step(20);
            EngineHost.ReleaseKey(KeyCode.W);
            Assert.Equal(camera, Scene.GameCamera.transform.position);
            game.Click("twitterClosePinButton");
            game.Wait(0.5f);

            // Escape ends screenshot mode and returns the game to placing.
            EngineHost.PressKey(KeyCode.Escape);
            game.Step(2);
            Assert.Equal(GameState.Placing, GameManager.CurrentState);
        }

        [Fact]
        public void TweetIsPostedAfterPinAuthorisationAndAccountIsKeptUntilLogOut()
        {
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                using var game = new TestGame();
                game.Click("openSettingsButton");
                // Switching the language makes the later messages appear in German.
                game.Click("nextLanguageButton");
                game.Click("twitterOpenButton");
                game.Wait(0.5f);
                Assert.True(Active(game, "twitterPinPanel"));
                // The PIN is taken from the text the game writes to the console when authorisation
                // starts.
                var pin = Regex.Match(output.ToString(), @"PIN (\d+)").Groups[1].Value;

                // A wrong PIN must keep the tweet panel closed.
                EngineHost.Type("twitterPinInput", "1");
                game.Click("twitterSubmitPinButton");
                game.Wait(0.5f);
                Assert.False(Active(game, "twitterTweetPanel"));

                EngineHost.Type("twitterPinInput", pin);
                game.Click("twitterSubmitPinButton");
                game.Wait(0.5f);
                Assert.False(Active(game, "twitterPinPanel"));
                Assert.True(Active(game, "twitterTweetPanel"));
                Assert.Equal(Screen.width, game.Find("twitterPreviewImage").GetComponent<Image>().sprite.texture.width);

                game.Click("twitterPostTweetButton");
                game.Step(2);
                // Posting with no text shows the empty tweet message.
                Assert.Equal("Der Tweet ist leer", Message(game));

                // The account is kept after a restart, so opening goes straight to the tweet panel
                // without a PIN.
                game.Restart();
                game.Click("twitterOpenButton");
                game.Wait(0.5f);
                Assert.True(Active(game, "twitterTweetPanel"));
                EngineHost.Type("twitterTweetInput", "My new room");
                var state = Path.Combine(game.Folder, "twitter.json");
                var account = File.ReadAllText(state);
                // With the account file removed, the post does not go through and the typed text
                // stays. Writing the file back lets the next post succeed.
                File.Delete(state);
                game.Click("twitterPostTweetButton");
                game.Wait(0.5f);
                Assert.Equal("My new room", game.Find("twitterTweetInput").GetComponent<TMP_InputField>().text);
                File.WriteAllText(state, account);
                game.Click("twitterPostTweetButton");
                game.Wait(0.5f);
                Assert.Equal("Tweet gepostet", Message(game));
                Assert.False(Active(game, "twitterTweetPanel"));
                Assert.Contains("tweet by player1: My new room", output.ToString());

                game.Click("twitterOpenButton");
                game.Wait(0.5f);
                // Logging out brings back the PIN panel the next time the panel is opened.
                game.Click("twitterLogoutButton");
                game.Wait(0.5f);
                game.Click("twitterOpenButton");
                game.Wait(0.5f);
                Assert.True(Active(game, "twitterPinPanel"));
                Assert.False(Active(game, "twitterTweetPanel"));
            }
            finally
            {
                Console.SetOut(console);
            }
        }
    }
}
