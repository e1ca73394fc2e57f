using System.Collections.Generic;
using Furniture;
using GeneralSystems;
using GeneralSystems.Switchable;
using PetsDLC;
using Placing;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class FurnitureTests
    {
        private static TestGame Play()
        {
            var game = new TestGame();
            game.Click("playButton");
            game.Wait(0.5f);
            return game;
        }

        private static void Point(Vector3 world)
        {
            var cam = Scene.GameCamera.transform;
            var size = Scene.GameCamera.orthographicSize;
            var offset = world - cam.position;
            EngineHost.SetMouse((Vector3.Dot(offset, cam.right) / (size * Screen.width / Screen.height) + 1) / 2 * Screen.width,
                (Vector3.Dot(offset, cam.up) / size + 1) / 2 * Screen.height);
        }

        private static void ClickAt(TestGame game, Vector3 world)
        {
            Point(world);
            game.Step(2);
            EngineHost.PressMouseButton(0);
            game.Wait(0.3f);
        }

        private static GameObject Take(TestGame game, string tab, string type, Vector3? placeAt = null)
        {
            if (!game.Find(type + "Item")) game.Click(tab + "TabButton");
            game.Click(type + "Item");
            game.Step(2);
            if (placeAt.HasValue) ClickAt(game, placeAt.Value);
            return Scene.RoomRoot.GetChild(Scene.RoomRoot.childCount - 1).gameObject;
        }

        private static void Undo(TestGame game)
        {
            EngineHost.HoldKey(KeyCode.LeftControl);
            EngineHost.PressKey(KeyCode.Z);
            game.Wait(0.3f);
            EngineHost.ReleaseKey(KeyCode.LeftControl);
            game.Step();
        }

        private static bool IsRed(GameObject piece) => piece.GetComponent<Renderer>().sharedMaterials[0].name == "red";

        [Fact]
        public void ShopSlidesItsButtonsAndTabsOpenAndCloseTheirViews()
        {
            using var game = new TestGame();
            var tab = game.Find("furnitureTabButton").transform;
            game.Click("shopButton");
            game.Click("shopButton");
            game.Wait(0.5f);
            Assert.Equal(0, tab.localPosition.x, 1);

            game.Click("furnitureTabButton");
            game.Wait(0.3f);
            Assert.NotNull(game.Find("tableItem"));
            game.Click("furnitureTabButton");
            game.Wait(0.3f);
            Assert.Null(game.Find("furnitureView"));

            game.Click("wallItemsTabButton");
            game.Wait(0.3f);
            Assert.NotNull(game.Find("wallItemsView"));
            game.Click("shopButton");
            game.Wait(0.5f);
            Assert.Null(game.Find("wallItemsView"));
            Assert.Equal(-280, tab.localPosition.x, 1);

            game.Click("bluePrintButton");
            Assert.Equal(GameState.BluePrint, GameManager.CurrentState);
        }

        [Fact]
        public void APieceOnATableFollowsTheTableWhenItIsMoved()
        {
            using var game = Play();
            var table = Take(game, "furniture", "table", Vector3.zero);
            var lamp = Take(game, "decorations", "lamp", new Vector3(0.2f, 0.76f, 0));
            Assert.Equal(0.75f, lamp.transform.position.y, 1);
            Assert.Contains(lamp, table.GetComponent<FurniturePiece>().childObjects);
            Assert.True(lamp.GetComponent<ISwitchable>().IsOn);

            var offset = lamp.transform.position - table.transform.position;
            ClickAt(game, new Vector3(-0.5f, 0.3f, -0.3f));
            Assert.True(ObjectSelecting.objectSelected);
            ClickAt(game, new Vector3(1.5f, 0, 0.5f));
            Assert.False(ObjectSelecting.objectSelected);
            Assert.Equal(1.5f, table.transform.position.x, 2);
            Assert.Equal(0, (lamp.transform.position - table.transform.position - offset).magnitude, 2);
        }

        [Fact]
        public void AnOverlappingPieceTurnsRedAndIsRefusedUntilItsCollisionIsSwitchedOff()
        {
            using var game = Play();
            Take(game, "furniture", "table", Vector3.zero);
            var chair = Take(game, "furniture", "chair");
            ClickAt(game, new Vector3(-0.7f, 0, -0.3f));
            Assert.True(IsRed(chair));
            Assert.True(PlacingObjects.isHoveringObject);

            EngineHost.PressKey(KeyCode.B);
            game.Step(3);
            Assert.False(IsRed(chair));
            ClickAt(game, new Vector3(-0.7f, 0, -0.3f));
            Assert.False(PlacingObjects.isHoveringObject);
            Assert.False(chair.GetComponent<FurniturePiece>().collisionActive);

            Take(game, "furniture", "bookcase", new Vector3(0.2f, 0.76f, 0));
            var lamp = Take(game, "decorations", "lamp");
            ClickAt(game, new Vector3(0.2f, 2.76f, 0));
            Assert.True(IsRed(lamp));
            Assert.True(PlacingObjects.isHoveringObject);
        }

        [Fact]
        public void TheWheelTurnsAPieceBySnapsOrPreciselyAndAWallPieceOnTheWall()
        {
            using var game = Play();
            var chair = Take(game, "furniture", "chair");
            Point(new Vector3(1, 0, 1));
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

            var clock = Take(game, "wallItems", "clock");
            Point(new Vector3(0, 1.5f, 1.88f));
            game.Step(2);
            var right = clock.transform.right;
            var up = clock.transform.up;
            EngineHost.Scroll(1);
            game.Step(2);
            Assert.Equal(1, Vector3.Dot(right, clock.transform.right), 2);
            Assert.Equal(0.71f, Vector3.Dot(up, clock.transform.up), 2);
        }

        [Fact]
        public void APickedUpPieceMovesAndTheMoveIsUndone()
        {
            using var game = Play();
            var chair = Take(game, "furniture", "chair", new Vector3(1, 0, 1));
            ClickAt(game, new Vector3(1, 0.5f, 1));
            Assert.True(PlacingObjects.isHoveringObject);
            ClickAt(game, new Vector3(-1, 0, -1));
            Assert.Equal(-1, chair.transform.position.x, 2);
            Undo(game);
            Assert.Equal(1, chair.transform.position.x, 2);
            Undo(game);
            Assert.True(chair == null);
        }

        [Fact]
        public void ADeletedPieceStandsAgainWhenUndone()
        {
            using var game = Play();
            var chair = Take(game, "furniture", "chair", new Vector3(1, 0, 1));
            ClickAt(game, new Vector3(1, 0.5f, 1));
            game.Click("deleteButton");
            Assert.False(chair.activeSelf);
            Assert.Empty(PlacingObjects.instance.SpawnedFurniture);
            Undo(game);
            Assert.True(chair.activeSelf);
            Assert.Equal(1, chair.transform.position.x, 2);
            Assert.Contains(chair, PlacingObjects.instance.SpawnedFurniture);
        }

        [Fact]
        public void EscapeDropsANewPieceAndDeletesAPickedUpOne()
        {
            using var game = Play();
            var bed = Take(game, "furniture", "bed");
            Assert.Equal("bed(Clone)", bed.name);
            EngineHost.PressKey(KeyCode.Escape);
            game.Step(3);
            Assert.True(bed == null);
            Assert.Equal(GameState.Placing, GameManager.CurrentState);

            var chair = Take(game, "furniture", "chair", new Vector3(1, 0, 1));
            ClickAt(game, new Vector3(1, 0.5f, 1));
            EngineHost.PressKey(KeyCode.Escape);
            game.Step(3);
            Assert.False(chair.activeSelf);
            Assert.Empty(PlacingObjects.instance.SpawnedFurniture);
        }

        [Fact]
        public void ADlcPieceIsLockedWhileItsDlcIsNotInstalled()
        {
            using var game = Play();
            game.Click("petsTabButton");
            Assert.False(game.Find("catItem").GetComponent<Button>().enabled);
            Assert.Equal("catItem", game.Find("lockIcon").transform.parent.name);
            EngineHost.Click("catItem");
            game.Step(2);
            Assert.False(PlacingObjects.isHoveringObject);
        }

        [Fact]
        public void PiecesGoOutsideRebuiltWallsOnDeleteFurnitureAndOnASlotChange()
        {
            using var game = Play();
            var inside = Take(game, "furniture", "chair", new Vector3(-1, 0, 0));
            var outside = Take(game, "furniture", "chair", new Vector3(2, 0, 1));
            var clock = Take(game, "wallItems", "clock", new Vector3(0, 1.5f, 1.88f));
            Scene.Room.GenerateRoom(new List<Vector2> { new Vector2(-3, -2), new Vector2(1, -2), new Vector2(1, 1), new Vector2(-3, 1) });
            game.Wait(0.2f);
            Assert.True(inside != null && outside == null && clock == null);

            game.Click("bluePrintButton");
            game.Click("blueprintDeleteFurnitureButton");
            Assert.True(inside == null);
            game.Click("blueprintCloseButton");
            inside = Take(game, "furniture", "chair", new Vector3(-1, 0, 0));
            Saving.SaveManager.instance.ChangeCurrentSaveSlot(2);
            game.Step(2);
            Assert.True(inside == null);
            Assert.Empty(PlacingObjects.instance.SpawnedFurniture);
        }

        [Fact]
        public void TallPiecesHideWhileTheCameraIsOnTopAndHidingIsOn()
        {
            using var game = Play();
            var bookcase = Take(game, "furniture", "bookcase", new Vector3(1, 0, 1)).GetComponent<Renderer>();
            var chair = Take(game, "furniture", "chair", new Vector3(-1, 0, 0)).GetComponent<Renderer>();
            EngineHost.HoldMouseButton(1);
            for (var i = 0; i < 5; i++)
            {
                EngineHost.SetMouseDelta(0, -5);
                game.Step();
            }
            EngineHost.ReleaseMouseButton(1);
            Assert.True(!bookcase.enabled && chair.enabled);
            game.Click("hideTallObjectsToggle");
            Assert.True(bookcase.enabled);
        }

        [Fact]
        public void PiecesLoadFromASaveWithTheirState()
        {
            using var game = Play();
            var table = Take(game, "furniture", "table", Vector3.zero);
            var placing = PlacingObjects.instance;
            placing.LoadObject(Storage.GetObjectDefaultPrefab("lamp"), "lamp", new Vector3(0.2f, 0.755f, 0), 90, Vector3.one * 100, Vector2.zero,
                new List<Color> { new Color(0, 0, 1, 1) }, 0, "", true, false, true, true);
            placing.LoadObjectAsync("cat", new Vector3(1, 0, 1), 0, Vector3.one * 100, Vector2.zero, new List<Color>(), 2, "", false, true, true, false);
            game.Step(3);

            var lamp = placing.SpawnedFurniture[1];
            Assert.True(lamp.GetComponent<ISwitchable>().IsOn);
            Assert.Equal(-100, lamp.transform.localScale.x, 1);
            Assert.Equal(90, lamp.transform.eulerAngles.y, 1);
            Assert.Equal(new Color(0, 0, 1, 1), lamp.GetComponent<Renderer>().sharedMaterials[0].color);
            Assert.Contains(lamp, table.GetComponent<FurniturePiece>().childObjects);
            Assert.Equal(2, placing.SpawnedFurniture[2].GetComponent<PetsAnimationController>().animIndex);
        }
    }
}
