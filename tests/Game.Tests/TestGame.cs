using System;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// The game's scene, built through Player's code over a temporary folder, driven as a player.
    /// </summary>
    public sealed class TestGame : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        public TestGame(bool build = true)
        {
            Directory.CreateDirectory(Path.Combine(Folder, "home", "Desktop"));
            Environment.SetEnvironmentVariable("HOME", Path.Combine(Folder, "home"));
            Environment.SetEnvironmentVariable("STEAM_WORKSHOP_DIR", Path.Combine(Folder, "workshop"));
            Environment.SetEnvironmentVariable("TWITTER_STANDIN_STATE", Path.Combine(Folder, "twitter.json"));
            EngineHost.DataPath = Path.Combine(Folder, "data");
            EngineHost.PersistentDataPath = Path.Combine(Folder, "persistent");
            if (build) Scene.Build();
        }

        public void Step(int frames = 1) => EngineHost.Step(frames);

        public void Wait(float seconds) => EngineHost.Wait(seconds);

        public void Click(string name)
        {
            Assert.True(EngineHost.Click(name), $"no active object named {name}");
            Step();
        }

        public GameObject Find(string name) => EngineHost.Find(name);

        public void Restart()
        {
            Application.Quit();
            Scene.Teardown();
            Scene.Build();
        }

        public void Dispose()
        {
            Scene.Teardown();
            Directory.Delete(Folder, true);
        }
    }
}
