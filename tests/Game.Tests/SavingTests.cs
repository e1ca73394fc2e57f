/*
 * Checks that each room slot keeps its own saved state across switches and restarts: furniture
 * layout, wall paint, window view, floor material, language, blueprint shape, and the slot's name,
 * date and thumbnail. Each test drives the game as a player through clicks and world placement,
 * captures values from the scene, switches slots, and compares the scene with what it captured.
 * OpenRooms has to run before SwitchRoom, because the slot buttons sit in the room selection panel
 * that OpenRooms opens.
 */
using System;
using System.IO;
using System.Linq;
using GeneralSystems.Commands;
using Localization;
using Placing;
using Player;
using Saving;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SavingTests
    {
        private static void OpenRooms(TestGame game)
        {
            game.Click("openMenuButton");
            // The half second lets the menu appear before its room selection button is clicked.
            game.Wait(0.5f);
            game.Click("openRoomSelectionButton");
        }

        private static void SwitchRoom(TestGame game, int slot)
        {
            game.Click($"roomSlot{slot}Button");
            game.Wait(0.5f);
            game.Click("playButton");
            game.Wait(0.5f);
        }

        /// <summary>
        /// Reads the second material of a wall's renderer; its red channel is expected to follow
        /// the red slider once that wall is painted.
        /// </summary>
        private static Color WallColor(int wall) => Scene.Room.Walls[wall].GetComponent<Renderer>().materials[1].color;

        private static Color FloorColor => Scene.Room.Floors[0].GetComponent<Renderer>().material.color;

        private static Color FloorColor3 => GeneralSystems.Storage.GetFloorMaterial("3").material.color;

        /// <summary>
        /// Builds one entry per spawned piece with its type, position, rotation and scale, joined
        /// with ";". Two layouts therefore compare equal only when every piece and their order
        /// match.
        /// </summary>
        private static string Pieces() => string.Join(";", PlacingObjects.instance.SpawnedFurniture
            .Select(o => $"{o.GetComponent<Furniture.FurniturePiece>().type} {o.transform.position} {o.transform.eulerAngles} {o.transform.localScale}"));

        [Fact]
        public void RoomsKeepTheirFurnitureWallsViewAndSettingsAcrossSwitches()
        {
            using var game = new TestGame();
            game.Click("playButton");
            game.Wait(0.5f);
            game.Click("shopButton");
            game.Take("furniture", "chair");
            // Scrolling once while the chair is held turns it; the later check expects a yaw of 45
            // degrees among the saved pieces.
            EngineHost.Scroll(1);
            game.ClickAt(new Vector3(1, 0, 1));
            game.Take("furniture", "table", new Vector3(-1.5f, 0, -0.5f));
            // Clicking the wall at this point starts painting the wall with index 2, which
            // WallColor(2) reads back after the switch.
            game.ClickAt(new Vector3(0, 2, 1.9f));
            EngineHost.Slide("redColorSlider", 0.2f);
            game.Step(2);
            game.Click("windowViewsTabButton");
            game.Click("windowView2");
            game.Click("floorsTabButton");
            game.Click("floorItem3");
            game.ClickAt(Vector3.zero);
            EngineHost.PressKey(KeyCode.Escape);
            game.Step();
            // This extra chair is placed, selected and deleted, so the saved layout holds only the
            // turned chair and the table, which makes two pieces.
            game.Take("furniture", "chair", new Vector3(1.5f, 0, -1));
            game.ClickAt(new Vector3(1.5f, 0.5f, -1));
            game.Click("deleteButton");
            var room1 = Pieces();
            Assert.Equal(FloorColor3, FloorColor);
            Assert.Equal(2, PlacingObjects.instance.SpawnedFurniture.Count);
            Assert.Contains("(0.00, 45.00, 0.00)", room1);

            OpenRooms(game);
            game.Click("openSettingsButton");
            // The language is changed while slot 1 is open and changed back while slot 2 is open.
            // Each slot is expected to restore the language it was left in: German for slot 1 and
            // English for slot 2.
            game.Click("nextLanguageButton");
            game.Click("openRoomSelectionButton");
            SwitchRoom(game, 2);
            // Undo in the new slot must not bring back the chair deleted in slot 1, so the room
            // stays empty.
            game.Undo();
            Assert.Empty(PlacingObjects.instance.SpawnedFurniture);
            Assert.Equal(Color.white, WallColor(2));
            Assert.Equal(0, WindowViewCommand.CurrentView);
            Assert.NotEqual(FloorColor3, FloorColor);
            game.Take("furniture", "chair", Vector3.zero);
            var room2 = Pieces();

            OpenRooms(game);
            game.Click("openSettingsButton");
            game.Click("previousLanguageButton");
            game.Click("openRoomSelectionButton");
            SwitchRoom(game, 1);
            Assert.Equal(room1, Pieces());
            Assert.Equal(0.2f, WallColor(2).r);
            Assert.Equal(2, WindowViewCommand.CurrentView);
            Assert.Equal(FloorColor3, FloorColor);
            Assert.Equal(Language.German, LanguageManager.CurrentLanguage);
            Assert.Equal("Deutsch", game.Find("languageText").GetComponent<TextMeshProUGUI>().text);

            OpenRooms(game);
            SwitchRoom(game, 2);
            Assert.Equal(room2, Pieces());
            Assert.Equal(Language.English, LanguageManager.CurrentLanguage);
        }

        [Fact]
        public void SlotNeverSavedLoadsTheStartingRoom()
        {
            using var game = new TestGame();
            game.Click("playButton");
            game.Wait(0.5f);
            game.Click("shopButton");
            game.Take("furniture", "chair", Vector3.zero);
            game.Click("bluePrintButton");
            // The x, y pairs trace a closed square from grid point (2, 2) through (8, 8) and back,
            // so the built room differs from the 6 by 4 starting room.
            game.Draw(2, 2, 8, 2, 8, 8, 2, 8, 2, 2);
            game.Click("blueprintBuildButton");
            game.Wait(0.5f);
            var drawn = Scene.Room.roomMaxPoint - Scene.Room.roomMinPoint;
            Assert.NotEqual(new Vector2(6, 4), drawn);

            OpenRooms(game);
            // Slot 3 was never saved, so it loads the starting room, with no furniture and a 6 by
            // 4 floor.
            SwitchRoom(game, 3);
            Assert.Empty(PlacingObjects.instance.SpawnedFurniture);
            Assert.Equal(new Vector2(6, 4), Scene.Room.roomMaxPoint - Scene.Room.roomMinPoint);

            OpenRooms(game);
            SwitchRoom(game, 1);
            Assert.Equal(drawn, Scene.Room.roomMaxPoint - Scene.Room.roomMinPoint);
            Assert.Single(PlacingObjects.instance.SpawnedFurniture);
        }

        [Fact]
        public void QuittingBeforeTheSavedRoomHasLoadedKeepsIt()
        {
            using var game = WorldInput.Play();
            game.Take("furniture", "chair", Vector3.zero);
            // Quitting saves slot 1. The handler makes the next build quit as soon as workshop
            // items finish downloading, before the saved room has loaded, and the file must still
            // list the one chair.
            Application.Quit();
            Scene.Teardown();
            SteamWorkshop.OnAllItemsDownloaded += Application.Quit;
            Scene.Build();
            var path = Path.Combine(Application.persistentDataPath, "room1.json");
            Assert.Single(JsonUtility.FromJson<SaveData>(File.ReadAllText(path)).furniture);
        }

        [Fact]
        public void SlotNameDateAndThumbnailSurviveARestart()
        {
            using var game = new TestGame();
            game.Click("playButton");
            game.Wait(0.5f);
            game.Click("openMenuButton");
            game.Wait(0.5f);
            EngineHost.Type("roomSlot1Name", "Living room");
            game.Restart();
            game.Step(2);

            Assert.Equal("Living room", game.Find("roomSlot1Name").GetComponent<TMP_InputField>().text);
            // The date label shows the day of the last save in short date form, and the thumbnail
            // is a capture the width of the screen. Saving the thumbnail leaves the desktop folder
            // empty.
            Assert.Equal(DateTime.Now.Date.ToShortDateString(), game.Find("roomSlot1Date").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal(Screen.width, game.Find("roomSlot1Image").GetComponent<Image>().sprite.texture.width);
            Assert.Empty(Directory.GetFiles(Path.Combine(game.Folder, "home", "Desktop")));
        }
    }
}
