using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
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
        /// <summary>
        /// Each game gets its own folder, so its files never mix with another test's.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// A snapshot of every non-constant static field in the game's assembly, taken once before
        /// any test runs. Open generic types are skipped because their fields cannot be read
        /// without type arguments.
        /// </summary>
        private static readonly Dictionary<FieldInfo, object> InitialStatics = typeof(Placing.PlacingObjects).Assembly.GetTypes()
            .Where(type => !type.ContainsGenericParameters)
            .SelectMany(type => type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(field => !field.IsLiteral)
            .ToDictionary(field => field, field => field.GetValue(null));

        // The frame loop holds this pool thread; the timers behind the game's Task.Delay need free pool threads to resume in time under load.
        static TestGame() => ThreadPool.SetMinThreads(Environment.ProcessorCount * 4, Environment.ProcessorCount * 4);

        /// <summary>
        /// With build false, a test can put files into the folder before the scene first loads.
        /// </summary>
        public TestGame(bool build = true)
        {
            ResetStatics();
            // The environment is pointed into the folder before the scene is built, so the game
            // resolves every path there.
            Directory.CreateDirectory(Path.Combine(Folder, "home", "Desktop"));
            Environment.SetEnvironmentVariable("HOME", Path.Combine(Folder, "home"));
            Environment.SetEnvironmentVariable("STEAM_WORKSHOP_DIR", Path.Combine(Folder, "workshop"));
            Environment.SetEnvironmentVariable("TWITTER_STANDIN_STATE", Path.Combine(Folder, "twitter.json"));
            Environment.CurrentDirectory = Folder;
            EngineHost.DataPath = Path.Combine(Folder, "data");
            EngineHost.PersistentDataPath = Path.Combine(Folder, "persistent");
            if (build) Scene.Build();
        }

        /// <summary>
        /// The game keeps static state that only a new process would reset: put it back as it was at start.
        /// </summary>
        private static void ResetStatics()
        {
            foreach (var (field, value) in InitialStatics)
            {
                if (!field.IsInitOnly) field.SetValue(null, value);
                else if (value is ICollection { Count: 0 }) field.FieldType.GetMethod("Clear", Type.EmptyTypes)?.Invoke(value, null);
            }
        }

        public void Step(int frames = 1) => EngineHost.Step(frames);

        public void Wait(float seconds) => EngineHost.Wait(seconds);

        public void Click(string name)
        {
            // Fails when the object is missing or inactive. The extra frame lets the click handler
            // run.
            Assert.True(EngineHost.Click(name), $"no active object named {name}");
            Step();
        }

        public GameObject Find(string name) => EngineHost.Find(name);

        public void Restart()
        {
            // Quit runs first so the game's quit handling happens before the scene is torn down.
            // The folder is kept, so saved files carry over.
            Application.Quit();
            Scene.Teardown();
            ResetStatics();
            Scene.Build();
        }

        public void Dispose()
        {
            Scene.Teardown();
            // The working directory is moved out before the folder it points into is deleted.
            Environment.CurrentDirectory = Path.GetTempPath();
            Directory.Delete(Folder, true);
        }
    }
}
