/*
 * Builds the save and screenshot parts of the scene. Three save slots go into the room-selection
 * panel made by BuildMenu, each a button with a name input, date text and a named placeholder
 * thumbnail. RoomsSelectionManager receives the buttons and slots as parallel lists, plus the game
 * canvas. The screenshot panel holds the mode and capture buttons, a saved label that starts
 * transparent, and the Twitter pin and tweet panels. Those panels are wired to TwitterUIManager
 * and hidden at the end.
 */
using System.Collections.Generic;
using Saving;
using Screenshot;
using TwitterAPI;
using UI.MainMenu;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scene
    {
        static partial void BuildSaving()
        {
            Add<SaveManager>("saveManager");

            var panel = RoomSelectionPanel;
            var buttons = new List<Button>();
            var slots = new List<SaveSlot>();
            // Slots are numbered 1 to 3 in object names but sit at indices 0 to 2 in both lists.
            for (var i = 1; i <= 3; i++)
            {
                var button = Button("roomSlot" + i + "Button", panel);
                var slot = button.gameObject.AddComponent<SaveSlot>();
                Set(slot, "saveName", Input("roomSlot" + i + "Name", button.transform));
                Set(slot, "date", Text("roomSlot" + i + "Date", button.transform));
                var image = Image("roomSlot" + i + "Image", button.transform);
                // Named so that Look reports the thumbnail by name.
                image.sprite = Placeholder("roomSlot" + i + "Thumbnail");
                Set(slot, "saveImage", image);
                buttons.Add(button);
                slots.Add(slot);
            }

            var rooms = Add<RoomsSelectionManager>("roomsSelectionManager");
            Set(rooms, "saveButtons", buttons);
            Set(rooms, "saveSlots", slots);
            Set(rooms, "gameCanvas", GameCanvas);
        }

        static partial void BuildScreenshots()
        {
            var panel = Panel("screenshotPanel");
            Set(Add<ScreenshotManager>("screenshotManager"), "screenshotStateButton", Button("screenshotModeButton", panel));
            var taker = Add<ScreenshotTaker>("screenshotTaker");
            Set(taker, "screenshotCanvas", GameCanvas);
            Set(taker, "takeScreenshot", Button("takeScreenshotButton", panel));
            var label = Text("screenshotSavedLabel", panel, "Screenshot saved");
            // White at zero alpha, so the label starts invisible, and the same colour is handed
            // over as the fade colour.
            label.color = new Color(1, 1, 1, 0);
            Set(Set(taker, "label", label), "labelFadeColor", label.color);

            var pinPanel = Panel("twitterPinPanel", panel);
            var tweetPanel = Panel("twitterTweetPanel", panel);
            var twitter = Add<TwitterUIManager>("twitterUIManager");
            Set(twitter, "mainMenuPanel", pinPanel.gameObject);
            Set(twitter, "tweetPostPanel", tweetPanel.gameObject);
            Set(twitter, "pin", Input("twitterPinInput", pinPanel));
            Set(twitter, "submitPin", Button("twitterSubmitPinButton", pinPanel));
            Set(twitter, "closePinButton", Button("twitterClosePinButton", pinPanel));
            Set(twitter, "tweet", Input("twitterTweetInput", tweetPanel));
            Set(twitter, "postTweetButton", Button("twitterPostTweetButton", tweetPanel));
            Set(twitter, "closeTweetButton", Button("twitterCloseTweetButton", tweetPanel));
            Set(twitter, "logoutButton", Button("twitterLogoutButton", tweetPanel));
            Set(twitter, "openUIButton", Button("twitterOpenButton", panel));
            var message = Text("twitterMessage", panel);
            message.gameObject.AddComponent<TwitterMessageText>();
            Set(twitter, "tweetPostingCallback", message);
            Set(twitter, "inactiveMessageColor", new Color(1, 1, 1, 0));
            Set(twitter, "consumerKey", "mds-consumer-key");
            Set(twitter, "consumerSecret", "mds-consumer-secret");
            Set(tweetPanel.gameObject.AddComponent<TwitterPostPreviewPanel>(), "previewTweetImage", Image("twitterPreviewImage", tweetPanel));
            // Both panels are deactivated only after every child has been created and wired.
            pinPanel.gameObject.SetActive(false);
            tweetPanel.gameObject.SetActive(false);
        }
    }
}
