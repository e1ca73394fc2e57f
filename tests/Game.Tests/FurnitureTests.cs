using System.Collections.Generic;
using System.IO;
using Furniture;
using GeneralSystems.Switchable;
using Placing;
using Player;
using Saving;
using UnityEngine;
using Xunit;
using static Game.Tests.WorldInput;

namespace Game.Tests
{
    public class FurnitureTests
    {
        /// <summary>
        /// A refused piece shows the material named "red" in slot 0, so the check goes by name.
        /// </summary>
        private static bool IsRed(GameObject piece) => piece.GetComponent<Renderer>().sharedMaterials[0].name == "red";

        [Fact]
        public void ShopSlidesItsButtonsAndTabsOpenAndCloseTheirViews()
        {
            using var game = new TestGame();
            var tab = game.Find("furnitureTabButton").transform;
            // After two shop clicks the tab button rests at x 0. One more shop click slides it
            // back to -280.
            game.Click("shopButton");
            game.Click("shopButton");
            game.Wait(0.5f);
            Assert.Equal(0, tab.localPosition.x, 1);

            game.Click("furnitureTabButton");
            game.Wait(0.3f);
            Assert.NotNull(game.Find("tableItem"));
            // Clicking the open tab a second time closes its view.
            game.Click("furnitureTabButton");
            game.Wait(0.3f);
            Assert.Null(game.Find("furnitureView"));

            game.Click("wallItemsTabButton");
            game.Wait(0.3f);
            // Closing the shop also closes the tab view that is open.
            game.Click("shopButton");
            game.Wait(0.5f);
            Assert.Null(game.Find("wallItemsView"));
            Assert.Equal(-280, tab.localPosition.x, 1);
        }

        [Fact]
        public void APieceOnATableFollowsTheTableWhenItIsMoved()
        {
            using var game = Play();
            var table = game.Take("furniture", "table", Vector3.zero);
            // At y 0.76 the lamp rests on the table top, so it becomes one of the table's child
            // objects.
            var lamp = game.Take("decorations", "lamp", new Vector3(0.2f, 0.76f, 0));
            Assert.Contains(lamp, table.GetComponent<FurniturePiece>().childObjects);
            // The first click picks up the table by its top, and the second drops it at x 1.5. The
            // lamp keeps its 0.2 offset, so it ends at 1.5 + 0.2 = 1.7.
            game.ClickAt(new Vector3(-0.5f, 0.3f, -0.3f));
            game.ClickAt(new Vector3(1.5f, 0, 0.5f));
            Assert.Equal(1.5f, table.transform.position.x, 2);
            Assert.Equal(1.7f, lamp.transform.position.x, 1);
        }

        [Fact]
        public void AnOverlappingOrTooHighPieceTurnsRedAndIsRefusedUnlessItsCollisionIsOff()
        {
            using var game = Play();
            game.Take("furniture", "table", Vector3.zero);
            // This spot overlaps the table, so the chair stays red and placing does not end.
            var chair = game.Take("furniture", "chair", new Vector3(-0.7f, 0, -0.3f));
            Assert.True(IsRed(chair));
            Assert.True(PlacingObjects.isHoveringObject);

            // B turns the piece's collision off, so the same spot is then accepted and placing
            // ends.
            EngineHost.PressKey(KeyCode.B);
            game.Step(3);
            Assert.False(IsRed(chair));
            game.ClickAt(new Vector3(-0.7f, 0, -0.3f));
            Assert.False(PlacingObjects.isHoveringObject);

            game.Take("furniture", "bookcase", new Vector3(0.2f, 0.76f, 0));
            // Two units above the bookcase is too high, so the lamp is refused.
            var lamp = game.Take("decorations", "lamp", new Vector3(0.2f, 2.76f, 0));
            Assert.True(IsRed(lamp));
            // Escape drops the refused lamp before the next piece is taken.
            EngineHost.PressKey(KeyCode.Escape);
            game.Step(3);

            var clock = game.Take("wallItems", "clock");
            Point(new Vector3(0, 2.35f, 1.88f));
            game.Step(5);
            Assert.True(IsRed(clock));
        }

        [Fact]
        public void TheWheelTurnsAPieceBySnapsOrPreciselyAndAWallPieceOnTheWall()
        {
            using var game = Play();
            var chair = game.Take("furniture", "chair");
            Point(new Vector3(1, 0, 1));
            // One wheel step snaps the piece by 45 degrees. With Shift held, a step turns it 2
            // degrees, so 45 becomes 47.
            EngineHost.Scroll(1);
            game.Step(2);
            Assert.Equal(45, chair.transform.eulerAngles.y, 1);
            EngineHost.HoldKey(KeyCode.LeftShift);
            EngineHost.Scroll(1);
            game.Step(2);
            EngineHost.ReleaseKey(KeyCode.LeftShift);
            Assert.Equal(47, chair.transform.eulerAngles.y, 1);
            EngineHost.PressKey(KeyCode.Escape);
            game.Step(3);

            var clock = game.Take("wallItems", "clock");
            Point(new Vector3(0, 1.5f, 1.88f));
            game.Step(2);
            var right = clock.transform.right;
            var up = clock.transform.up;
            EngineHost.Scroll(1);
            game.Step(2);
            // On the wall, right stays put (dot 1) while up turns by 45 degrees, and cos 45° ≈
            // 0.71.
            Assert.Equal(1, Vector3.Dot(right, clock.transform.right), 2);
            Assert.Equal(0.71f, Vector3.Dot(up, clock.transform.up), 2);
        }

        [Fact]
        public void APickedUpPieceMovesAndTheMoveIsUndone()
        {
            using var game = Play();
            var chair = game.Take("furniture", "chair", new Vector3(1, 0, 1));
            // Clicking at y 0.5 hits the placed chair and picks it up.
            game.ClickAt(new Vector3(1, 0.5f, 1));
            game.ClickAt(new Vector3(-1, 0, -1));
            Assert.Equal(-1, chair.transform.position.x, 2);
            // The first undo reverts the move. The second undo reverts the placing and destroys
            // the chair.
            game.Undo();
            Assert.Equal(1, chair.transform.position.x, 2);
            game.Undo();
            // This uses == rather than Assert.Null because a destroyed Unity object compares equal
            // to null while the reference itself is not null.
            Assert.True(chair == null);
        }

        [Fact]
        public void ADeletedPieceStandsAgainWhenUndone()
        {
            using var game = Play();
            var chair = game.Take("furniture", "chair", new Vector3(1, 0, 1));
            game.ClickAt(new Vector3(1, 0.5f, 1));
            game.Click("deleteButton");
            // Deleting deactivates the object instead of destroying it, so undo can bring back the
            // same object.
            Assert.False(chair.activeSelf);
            Assert.Empty(PlacingObjects.instance.SpawnedFurniture);
            game.Undo();
            Assert.True(chair.activeSelf);
            Assert.Contains(chair, PlacingObjects.instance.SpawnedFurniture);
        }

        [Fact]
        public void EscapeDropsANewPiece()
        {
            using var game = Play();
            var bed = game.Take("furniture", "bed");
            EngineHost.PressKey(KeyCode.Escape);
            game.Step(3);
            Assert.True(bed == null);
        }

        [Fact]
        public void ADlcPieceIsLockedWhileItsDlcIsNotInstalled()
        {
            using var game = Play();
            game.Click("petsTabButton");
            // The lock icon sits under the DLC item, and clicking that item starts no placing.
            Assert.Equal("catItem", game.Find("lockIcon").transform.parent.name);
            EngineHost.Click("catItem");
            game.Step(2);
            Assert.False(PlacingObjects.isHoveringObject);
        }

        [Fact]
        public void AWallPieceInsideANewRoomGoesWithItsWall()
        {
            using var game = Play();
            var clock = game.Take("wallItems", "clock", new Vector3(0, 1.5f, 1.88f));
            game.Click("bluePrintButton");
            // Draw takes x, y grid pairs and ends on the first point to close the outline.
            // Building replaces the old walls, so the clock hung on one of them goes too.
            game.Draw(2, 3, 6, 3, 6, 8, 2, 8, 2, 3);
            game.Click("blueprintBuildButton");
            game.Wait(0.5f);
            Assert.True(clock == null);
        }

        [Fact]
        public void TallPiecesHideWhileTheCameraIsOnTopAndHidingIsOn()
        {
            using var game = Play();
            var bookcase = game.Take("furniture", "bookcase", new Vector3(1, 0, 1)).GetComponent<Renderer>();
            var chair = game.Take("furniture", "chair", new Vector3(-1, 0, 0)).GetComponent<Renderer>();
            // Holding the right button and moving up 250 px over five steps orbits the camera to
            // look from above.
            EngineHost.HoldMouseButton(1);
            for (var i = 1; i <= 5; i++)
            {
                EngineHost.SetMouse(900, 500 - 50 * i);
                game.Step();
            }
            Assert.True(!bookcase.enabled && chair.enabled);
            // With hiding turned off, the tall piece shows again.
            game.Click("hideTallObjectsToggle");
            Assert.True(bookcase.enabled);
        }

        [Fact]
        public void PiecesLoadFromASaveWithTheirState()
        {
            using var game = new TestGame(false);
            var save = new SaveData { roomSaved = true, roomPoints = { new(-3, -2), new(3, -2), new(3, 2), new(-3, 2) } };
            for (var i = 0; i < 8; i++) save.walls.Add(new WallData { colors = { default, default, default } });
            // Each axis is scaled by 100. Because mirrored is set, the loaded lamp's x scale is
            // -100.
            var scale = Vector3.one * 100;
            save.furniture.Add(new PieceData { type = "table", scale = scale });
            // At y 0.755 the lamp rests on the table, so loading attaches it again as the table's
            // child.
            save.furniture.Add(new PieceData { type = "lamp", position = new Vector3(0.2f, 0.755f, 0), scale = scale, colors = { Color.black }, active = true, lightFetched = true, mirrored = true });
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "room1.json"), JsonUtility.ToJson(save));
            Scene.Build();
            game.Step(3);

            var pieces = PlacingObjects.instance.SpawnedFurniture;
            // Pieces spawn in save order, so the table is at index 0 and the lamp at index 1.
            var lamp = pieces[1];
            Assert.True(lamp.GetComponent<ISwitchable>().IsOn);
            Assert.Equal(-100, lamp.transform.localScale.x, 1);
            Assert.Equal(Color.black, lamp.GetComponent<Renderer>().sharedMaterials[0].color);
            Assert.Contains(lamp, pieces[0].GetComponent<FurniturePiece>().childObjects);
        }
    }
}
