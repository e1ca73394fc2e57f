using System.Linq;
using GeneralSystems;
using GeneralSystems.Commands;
using Placing;
using Player;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RoomTests
    {
        private static TestGame Play()
        {
            var game = new TestGame();
            game.Click("playButton");
            game.Wait(0.5f);
            return game;
        }

        private static void Draw(TestGame game, params int[] xy)
        {
            EngineHost.HoldMouseButton(0);
            game.Step();
            game.Click($"bpPoint_{xy[0]}_{xy[1]}");
            for (var i = 2; i < xy.Length; i += 2)
            {
                Assert.True(EngineHost.Hover($"bpPoint_{xy[i]}_{xy[i + 1]}"));
                game.Step();
            }
            EngineHost.ReleaseMouseButton(0);
            game.Step();
        }

        private static void ClickWorld(TestGame game, Vector3 point, int button = 0)
        {
            var cam = Scene.GameCamera.transform;
            var size = Scene.GameCamera.orthographicSize;
            var offset = point - cam.position;
            EngineHost.SetMouse((Vector3.Dot(offset, cam.right) / (size * Screen.width / Screen.height) + 1) / 2 * Screen.width,
                (Vector3.Dot(offset, cam.up) / size + 1) / 2 * Screen.height);
            game.Step();
            EngineHost.PressMouseButton(button);
            game.Step(2);
        }

        private static void Undo(TestGame game)
        {
            EngineHost.HoldKey(KeyCode.LeftControl);
            game.Step();
            EngineHost.PressKey(KeyCode.Z);
            game.Step();
            EngineHost.ReleaseKey(KeyCode.LeftControl);
            game.Step();
        }

        private static GameObject PlaceChair(TestGame game, Vector3 point)
        {
            game.Click("furnitureTabButton");
            game.Click("chairItem");
            ClickWorld(game, point);
            game.Wait(0.5f);
            return PlacingObjects.instance.SpawnedFurniture.Last();
        }

        private static Color WallColor(int wall) => Scene.Room.Walls[wall].GetComponent<Renderer>().materials[1].color;

        private static string Message => Scene.BlueprintPanel.GetComponentsInChildren<TextMeshProUGUI>().First(t => t.name == "blueprintMessageText").text;

        [Fact]
        public void DrawnLShapedRoomIsBuiltAndPiecesOutsideGo()
        {
            using var game = Play();
            game.Click("shopButton");
            var outside = PlaceChair(game, new Vector3(-2, 0, 0));
            var inside = PlaceChair(game, new Vector3(1, 0, 1));

            game.Click("bluePrintButton");
            Assert.True(Scene.BlueprintCamera.gameObject.activeSelf);
            Draw(game, 5, 5, 9, 5, 9, 7, 7, 7, 7, 9, 5, 9, 5, 5);
            game.Click("blueprintBuildButton");
            game.Wait(0.5f);

            Assert.Equal(GameState.Placing, GameManager.CurrentState);
            Assert.False(Scene.BlueprintCamera.gameObject.activeSelf);
            Assert.Equal(6, Scene.Room.Walls.Count);
            Assert.Equal(6, Scene.Room.Columns.Count);
            Assert.Equal(12, Scene.Room.Floors.Count);
            Assert.Equal(new Vector2(0, 0), Scene.Room.roomMinPoint);
            Assert.Equal(new Vector2(4, 4), Scene.Room.roomMaxPoint);
            Assert.Equal(2.5f, Scene.OverlayCamera.orthographicSize, 2);
            Assert.NotNull(Scene.Room.Walls[0].GetComponent<BoxCollider>());
            Assert.False(outside);
            Assert.True(inside);
        }

        [Fact]
        public void RefusedMovesShowWhyInTheCurrentLanguage()
        {
            using var game = new TestGame();
            game.Click("openSettingsButton");
            game.Click("nextLanguageButton");
            game.Click("playButton");
            game.Wait(0.5f);
            game.Click("bluePrintButton");

            Draw(game, 5, 5, 7, 7);
            Assert.Equal("Wände können nur gerade entlang des Rasters verlaufen", Message);
            Draw(game, 5, 5, 8, 5, 8, 7, 6, 7, 6, 4);
            Assert.Equal("Wände dürfen sich nicht kreuzen", Message);
            Draw(game, 5, 5, 6, 5, 6, 6, 5, 6, 5, 5);
            Assert.Equal("Der Raum ist zu klein", Message);
            game.Click("blueprintBuildButton");
            Assert.Equal("Schließe den Umriss an seinem ersten Punkt", Message);
            Assert.Equal(GameState.BluePrint, GameManager.CurrentState);
            Assert.Equal(4, Scene.Room.Walls.Count);
        }

        [Fact]
        public void DeleteAllClearsOutlineAndFurniture()
        {
            using var game = Play();
            game.Click("shopButton");
            PlaceChair(game, new Vector3(0, 0, 0));
            game.Click("bluePrintButton");
            Draw(game, 2, 2, 8, 2, 8, 8, 2, 8, 2, 2);
            Assert.Equal(4, Scene.BlueprintPanel.Find("blueprintLines").childCount);

            game.Click("blueprintDeleteAllButton");
            game.Step();
            Assert.Equal(0, Scene.BlueprintPanel.Find("blueprintLines").childCount);
            Assert.Empty(PlacingObjects.instance.SpawnedFurniture);
        }

        [Fact]
        public void PaintingWallAndFloorAndFixedColourWallpaper()
        {
            using var game = Play();
            game.Click("shopButton");
            game.Click("wallsTabButton");
            game.Click("wallItem7");
            ClickWorld(game, new Vector3(0, 2, 1.9f));
            Assert.Equal(Storage.GetWallMaterial("7").material.color, WallColor(2));
            ClickWorld(game, new Vector3(0, 0, 0), 1);

            game.Click("floorsTabButton");
            game.Click("floorItem3");
            ClickWorld(game, new Vector3(0, 0, 0));
            Assert.All(Scene.Room.Floors, tile => Assert.Equal(Storage.GetFloorMaterial("3").material.color, tile.GetComponent<Renderer>().material.color));
            EngineHost.PressKey(KeyCode.Escape);
            game.Step();
            Assert.False(RoomCustomization.FloorPainting.PaintingFloorsActive);

            game.Click("wallsTabButton");
            game.Click("wallItem110");
            ClickWorld(game, new Vector3(-2.9f, 2, 0));
            EngineHost.PressKey(KeyCode.Escape);
            game.Step();
            EngineHost.HoldKey(KeyCode.LeftShift);
            ClickWorld(game, new Vector3(0, 2, 1.9f));
            EngineHost.ReleaseKey(KeyCode.LeftShift);
            EngineHost.Slide("redColorSlider", 0.1f);
            game.Step(2);
            Assert.Equal(0.1f, WallColor(0).r);
            Assert.Equal(Storage.GetWallMaterial("110").material.color, WallColor(3));
        }

        [Fact]
        public void ColouringOneWallThenAllWallsIsUndone()
        {
            using var game = Play();
            var white = WallColor(2);
            ClickWorld(game, new Vector3(0, 2, 1.9f));
            EngineHost.Slide("redColorSlider", 0.2f);
            game.Step();
            Assert.Equal(0.2f, WallColor(2).r);
            Assert.Equal(white, WallColor(3));

            EngineHost.HoldKey(KeyCode.LeftShift);
            ClickWorld(game, new Vector3(-2.9f, 2, 0));
            EngineHost.ReleaseKey(KeyCode.LeftShift);
            EngineHost.Slide("greenColorSlider", 0.3f);
            game.Step(2);
            Assert.All(Scene.Room.Walls.Concat(Scene.Room.Columns), wall => Assert.Equal(0.3f, wall.GetComponent<Renderer>().materials[1].color.g));

            ClickWorld(game, new Vector3(-10, 0, 10));
            Undo(game);
            Assert.Equal(0.2f, WallColor(2).r);
            Assert.Equal(white, WallColor(3));
            Undo(game);
            Assert.Equal(white, WallColor(2));
        }

        [Fact]
        public void WindowViewChangesAndIsUndone()
        {
            using var game = Play();
            game.Click("shopButton");
            game.Click("wallItemsTabButton");
            game.Click("windowItem");
            ClickWorld(game, new Vector3(0, 1.5f, 1.89f));
            game.Wait(0.5f);
            var window = PlacingObjects.instance.SpawnedFurniture.Single().GetComponent<Renderer>();

            game.Click("windowViewsTabButton");
            game.Click("windowView2");
            Assert.Equal(2, WindowViewCommand.CurrentView);
            Assert.Equal(Storage.GetViewMaterial(2).color, window.materials.Last().color);
            Undo(game);
            Assert.Equal(0, WindowViewCommand.CurrentView);
            Assert.Equal(Storage.GetViewMaterial(0).color, window.materials.Last().color);
        }

        [Fact]
        public void CameraMovesZoomsPansOrbitsAndCentres()
        {
            using var game = Play();
            var cam = Scene.GameCamera;
            var centre = new Vector3(5.5f, 5.5f, -5.5f);
            EngineHost.HoldKey(KeyCode.W);
            game.Step(30);
            EngineHost.ReleaseKey(KeyCode.W);
            game.Step();
            Assert.NotEqual(centre, cam.transform.position);

            var size = cam.orthographicSize;
            EngineHost.Scroll(1);
            game.Step(30);
            Assert.True(cam.orthographicSize < size);

            var moved = cam.transform.position;
            EngineHost.SetMouse(900, 500);
            EngineHost.HoldMouseButton(2);
            game.Step(2);
            EngineHost.SetMouse(700, 300);
            game.Step(30);
            EngineHost.ReleaseMouseButton(2);
            game.Step();
            Assert.NotEqual(moved, cam.transform.position);

            EngineHost.HoldMouseButton(1);
            for (var i = 0; i < 20; i++)
            {
                EngineHost.SetMouseDelta(0, -1);
                game.Step();
            }
            EngineHost.ReleaseMouseButton(1);
            game.Step();
            Assert.True(cam.transform.eulerAngles.x > 31);

            EngineHost.PressKey(KeyCode.C);
            game.Step(2);
            Assert.Equal(centre, cam.transform.position);
            Assert.Equal(30, cam.transform.eulerAngles.x, 1);
        }
    }
}
