using System.Linq;
using Placing;
using Player;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class ScratchA6
    {
        private readonly ITestOutputHelper _out;
        public ScratchA6(ITestOutputHelper o) { _out = o; }

        private static void Point(Vector3 world)
        {
            var cam = Scene.GameCamera.transform;
            var size = Scene.GameCamera.orthographicSize;
            var offset = world - cam.position;
            EngineHost.SetMouse((Vector3.Dot(offset, cam.right) / (size * Screen.width / Screen.height) + 1) / 2 * Screen.width,
                (Vector3.Dot(offset, cam.up) / size + 1) / 2 * Screen.height);
        }

        [Fact]
        public void Debug()
        {
            using var game = new TestGame();
            game.Click("playButton");
            game.Wait(0.5f);
            game.Click("wallItemsTabButton");
            game.Click("windowItem");
            Point(new Vector3(0, 2.3f, 1.88f));
            game.Step(3);
            var t = Scene.RoomRoot.GetChild(Scene.RoomRoot.childCount - 1);
            _out.WriteLine($"{t.name} {t.position} {t.eulerAngles} col {t.GetComponent<Collider>().bounds.center} {t.GetComponent<Collider>().bounds.size} checker {t.GetComponent<CollisionChecker>()?.isColliding} {t.GetComponent<Renderer>().sharedMaterials[0].name}");
            var ray = Scene.GameCamera.ScreenPointToRay(Input.mousePosition);
            Physics.Raycast(ray, out var hit, 1000, LayerMask.GetMask("WallSurface"));
            _out.WriteLine($"hit {hit.collider?.name} {hit.point}");
        }
    }
}
