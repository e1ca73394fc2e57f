using System.Linq;
using GeneralSystems;
using Localization;
using Placing;
using Player;
using TMPro;
using UnityEngine;
using Xunit;
using static Game.Tests.WorldInput;

namespace Game.Tests
{
    public class RoomTests
    {
        /// <summary>
        /// Slot 1 holds the paint. materials returns this renderer's own copies.
        /// </summary>
        private static Color WallColor(int wall) => Scene.Room.Walls[wall].GetComponent<Renderer>().materials[1].color;

        private static string Message => EngineHost.Find("blueprintMessageText").GetComponent<TextMeshProUGUI>().text;

        [Fact]
        public void DrawnLShapedRoomIsBuiltAndPiecesOutsideGo()
        {
            using var game = Play();
            var outside = game.Take("furniture", "chair", new Vector3(-2, 0, 0));
            var inside = game.Take("furniture", "chair", new Vector3(1, 0, 1));

            game.Click("bluePrintButton");
            Assert.True(Scene.BlueprintCamera.gameObject.activeSelf);
            // Six corners of the L shape give six walls and six columns.
            game.Draw(5, 1, 9, 1, 9, 3, 7, 3, 7, 9, 5, 9, 5, 1);
            game.Click("blueprintBuildButton");
            game.Wait(0.5f);

            Assert.False(Scene.BlueprintCamera.gameObject.activeSelf);
            Assert.Equal(6, Scene.Room.Walls.Count);
            Assert.Equal(6, Scene.Room.Columns.Count);
            EngineHost.PressKey(KeyCode.C);
            game.Wait(2);
            // C centres the camera on the new room, giving an orthographic size of 4.
            Assert.Equal(4, Scene.GameCamera.orthographicSize, 1);
            EngineHost.HoldKey(KeyCode.D);
            game.Wait(1);
            EngineHost.ReleaseKey(KeyCode.D);
            Assert.Equal(13.5f, Scene.GameCamera.transform.position.x, 1);
            // A destroyed Unity object converts to false, so the chair outside the drawn room is
            // gone.
            Assert.False(outside);
            Assert.True(inside);
        }

        [Fact]
        public void RefusedMovesShowWhyInTheCurrentLanguage()
        {
            using var game = Play();
            LanguageManager.CurrentLanguage = Language.German;
            game.Click("bluePrintButton");

            // A diagonal from (5,5) to (7,7) is refused because walls only run along the grid.
            game.Draw(5, 5, 7, 7);
            Assert.Equal("Wände können nur gerade entlang des Rasters verlaufen", Message);
            // The last segment, from (6,7) to (6,4), crosses the first one along y 5.
            game.Draw(5, 5, 8, 5, 8, 7, 6, 7, 6, 4);
            Assert.Equal("Wände dürfen sich nicht kreuzen", Message);
            game.Draw(5, 5, 6, 5, 6, 6, 5, 6, 5, 5);
            Assert.Equal("Der Raum ist zu klein", Message);
            // The build button refuses an unclosed outline and stays in blueprint mode.
            game.Click("blueprintBuildButton");
            Assert.Equal("Schließe den Umriss an seinem ersten Punkt", Message);
            Assert.Equal(GameState.BluePrint, GameManager.CurrentState);
        }

        [Fact]
        public void DeleteAllClearsOutlineAndFurniture()
        {
            using var game = Play();
            game.Take("furniture", "chair", new Vector3(0, 0, 0));
            game.Click("bluePrintButton");
            game.Draw(2, 2, 8, 2, 8, 8, 2, 8, 2, 2);
            // A closed square gives four line children.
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
            game.Click("wallsTabButton");
            game.Click("wallItem7");
            game.ClickAt(new Vector3(0, 2, 1.9f));
            // The wall at z 1.9 is wall 2.
            Assert.Equal(Storage.GetWallMaterial("7").material.color, WallColor(2));
            game.ClickAt(new Vector3(0, 0, 0), 1);

            game.Click("floorsTabButton");
            game.Click("floorItem3");
            game.ClickAt(new Vector3(0, 0, 0));
            // Floor paint applies to every tile at once.
            Assert.All(Scene.Room.Floors, tile => Assert.Equal(Storage.GetFloorMaterial("3").material.color, tile.GetComponent<Renderer>().material.color));
            EngineHost.PressKey(KeyCode.Escape);
            game.Step();
            Assert.False(RoomCustomization.FloorPainting.PaintingFloorsActive);

            game.Click("wallsTabButton");
            game.Click("wallItem110");
            // The wall at x -2.9 is wall 3, and it gets wallpaper 110.
            game.ClickAt(new Vector3(-2.9f, 2, 0));
            EngineHost.PressKey(KeyCode.Escape);
            game.Step();
            EngineHost.HoldKey(KeyCode.LeftShift);
            // A Shift-click selects every wall. The slider recolours wall 0, while the wallpaper
            // keeps its fixed colour on wall 3.
            game.ClickAt(new Vector3(0, 2, 1.9f));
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
            game.ClickAt(new Vector3(0, 2, 1.9f));
            EngineHost.Slide("redColorSlider", 0.2f);
            game.Step();
            Assert.Equal(0.2f, WallColor(2).r);
            Assert.Equal(white, WallColor(3));

            EngineHost.HoldKey(KeyCode.LeftShift);
            // A Shift-click selects all walls and columns, so the green value reaches every one.
            game.ClickAt(new Vector3(-2.9f, 2, 0));
            EngineHost.ReleaseKey(KeyCode.LeftShift);
            EngineHost.Slide("greenColorSlider", 0.3f);
            game.Step(2);
            Assert.All(Scene.Room.Walls.Concat(Scene.Room.Columns), wall => Assert.Equal(0.3f, wall.GetComponent<Renderer>().materials[1].color.g));

            game.ClickAt(new Vector3(-10, 0, 10));
            // The first undo reverts the all-walls colouring and the second the single wall.
            game.Undo();
            Assert.Equal(0.2f, WallColor(2).r);
            Assert.Equal(white, WallColor(3));
            game.Undo();
            Assert.Equal(white, WallColor(2));
        }

        [Fact]
        public void WindowViewChangesAndIsUndone()
        {
            using var game = Play();
            var window = game.Take("wallItems", "window", new Vector3(0, 1.5f, 1.89f)).GetComponent<Renderer>();

            game.Click("windowViewsTabButton");
            game.Click("windowView2");
            // The window view is the renderer's last material.
            Assert.Equal(Storage.GetViewMaterial(2).color, window.materials.Last().color);
            game.Undo();
            Assert.Equal(Storage.GetViewMaterial(0).color, window.materials.Last().color);
            game.Click("windowView2");
            game.Restart();
            game.Wait(0.5f);
            Assert.Equal(Storage.GetViewMaterial(2).color, PlacingObjects.instance.SpawnedFurniture.Single().GetComponent<Renderer>().materials.Last().color);
        }

        [Fact]
        public void CameraMovesZoomsPansOrbitsAndCentres()
        {
            using var game = Play();
            var cam = Scene.GameCamera;
            // The camera starts here with a pitch of 30 degrees, and C restores both.
            var centre = new Vector3(5.5f, 5.5f, -5.5f);
            Assert.Equal(centre, cam.transform.position);
            EngineHost.HoldKey(KeyCode.W);
            game.Step(30);
            EngineHost.ReleaseKey(KeyCode.W);
            Assert.NotEqual(centre, cam.transform.position);

            var size = cam.orthographicSize;
            EngineHost.Scroll(1);
            game.Step(30);
            Assert.True(cam.orthographicSize < size);

            var moved = cam.transform.position;
            EngineHost.SetMouse(900, 500);
            // The middle button pans the camera. The right button, below, orbits it.
            EngineHost.HoldMouseButton(2);
            game.Step(2);
            EngineHost.SetMouse(700, 300);
            game.Step(30);
            EngineHost.ReleaseMouseButton(2);
            Assert.NotEqual(moved, cam.transform.position);

            EngineHost.HoldMouseButton(1);
            for (var i = 1; i <= 20; i++)
            {
                EngineHost.SetMouse(700, 300 - 10 * i);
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
