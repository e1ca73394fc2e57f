/*
 * Turns world positions into mouse input for the orthographic game camera and wraps common player
 * actions: entering play, clicking a point, taking a shop item, drawing a blueprint outline and
 * undoing. Each helper steps or waits frames after its input so the game reads it before the next
 * call.
 */
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The player's mouse and keys on the room, seen through the game camera.
    /// </summary>
    public static class WorldInput
    {
        public static TestGame Play()
        {
            var game = new TestGame();
            game.Click("playButton");
            game.Wait(0.5f);
            return game;
        }

        public static void Point(Vector3 world)
        {
            var cam = Scene.GameCamera.transform;
            var size = Scene.GameCamera.orthographicSize;
            var offset = world - cam.position;
            // The offset along the camera's right and up axes is divided by the view's half-width
            // and half-height, giving -1 to 1, then mapped to pixels. For example, the camera
            // centre lands at half the screen width and height, and a point size units up lands at
            // the top edge.
            EngineHost.SetMouse((Vector3.Dot(offset, cam.right) / (size * Screen.width / Screen.height) + 1) / 2 * Screen.width,
                (Vector3.Dot(offset, cam.up) / size + 1) / 2 * Screen.height);
        }

        public static void ClickAt(this TestGame game, Vector3 world, int button = 0)
        {
            Point(world);
            // The two frames let the hover under the new mouse position update before the press.
            game.Step(2);
            EngineHost.PressMouseButton(button);
            game.Wait(0.3f);
        }

        public static GameObject Take(this TestGame game, string tab, string type, Vector3? placeAt = null)
        {
            // The tab is opened only when the item's button isn't already active.
            if (!game.Find(type + "Item")) game.Click(tab + "TabButton");
            game.Click(type + "Item");
            game.Step(2);
            if (placeAt.HasValue) game.ClickAt(placeAt.Value);
            // The newest child of the room root is taken as the object just spawned.
            return Scene.RoomRoot.GetChild(Scene.RoomRoot.childCount - 1).gameObject;
        }

        /// <summary>
        /// Draws an outline in the blueprint through the grid points (x, y pairs), the left button held.
        /// </summary>
        public static void Draw(this TestGame game, params int[] xy)
        {
            EngineHost.HoldMouseButton(0);
            game.Step();
            game.Click($"bpPoint_{xy[0]}_{xy[1]}");
            for (var i = 2; i < xy.Length; i += 2)
            {
                // Each later point is reached by hovering with the button still held, which
                // extends the outline.
                Assert.True(EngineHost.Hover($"bpPoint_{xy[i]}_{xy[i + 1]}"));
                game.Step();
            }
            EngineHost.ReleaseMouseButton(0);
            game.Step();
        }

        public static void Undo(this TestGame game)
        {
            EngineHost.HoldKey(KeyCode.LeftControl);
            EngineHost.PressKey(KeyCode.Z);
            game.Wait(0.3f);
            EngineHost.ReleaseKey(KeyCode.LeftControl);
            game.Step();
        }
    }
}
