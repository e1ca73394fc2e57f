// Stand-in for TriLib (TriLibCore model loading, Wavefront OBJ only, and TriLibCore.SFB's file dialog, answered by EngineHost.QueueFile).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        private static string s_queuedFile;
        private static List<Action> s_later;

        /// <summary>The answer to the next file dialog (StandaloneFileBrowser.OpenFilePanelAsync).</summary>
        public static void QueueFile(string path) => s_queuedFile = path;

        internal static string TakeQueuedFile()
        {
            var file = s_queuedFile;
            s_queuedFile = null;
            return file;
        }

        /// <summary>Runs an action in the next frame's Tick, as results of background work reach Unity's main thread.</summary>
        internal static void Later(Action action)
        {
            if (s_later == null)
            {
                s_later = new List<Action>();
                Tick += () =>
                {
                    var due = s_later.ToArray();
                    s_later.Clear();
                    foreach (var run in due) Raise(run);
                };
                Resetting += () => { s_later.Clear(); s_queuedFile = null; };
            }
            s_later.Add(action);
        }
    }
}

namespace TriLibCore
{
    public class AssetLoaderOptions { }

    public class AssetLoaderContext
    {
        public GameObject RootGameObject;
    }

    public interface IContextualizedError
    {
        object GetContext();
    }

    public class ContextualizedError<T> : Exception, IContextualizedError
    {
        private readonly T _context;

        public ContextualizedError(Exception innerException, T context) : base(innerException.Message, innerException) => _context = context;

        public object GetContext() => _context;
    }

    public static class AssetLoader
    {
        public static AssetLoaderOptions CreateDefaultLoaderOptions(bool generateAssets = false, bool supressWarning = false) => new AssetLoaderOptions();

        public static AssetLoaderContext LoadModelFromFile(string path, Action<AssetLoaderContext> onLoad = null, Action<AssetLoaderContext> onMaterialsLoad = null,
            Action<AssetLoaderContext, float> onProgress = null, Action<IContextualizedError> onError = null, GameObject wrapperGameObject = null,
            AssetLoaderOptions assetLoaderOptions = null, object customContextData = null, bool haltTask = false)
        {
            var context = new AssetLoaderContext();
            EngineHost.Later(() =>
            {
                try
                {
                    context.RootGameObject = ReadObj(path, wrapperGameObject);
                }
                catch (Exception e)
                {
                    onError?.Invoke(new ContextualizedError<AssetLoaderContext>(e, context));
                    return;
                }
                onProgress?.Invoke(context, 1f);
                onLoad?.Invoke(context);
                EngineHost.Later(() => onMaterialsLoad?.Invoke(context));
            });
            return context;
        }

        // root > model (all faces; MeshFilter, MeshRenderer with a material per usemtl, coloured by the library's Kd) > one child per object/group with its MeshFilter
        private static GameObject ReadObj(string path, GameObject wrapper)
        {
            var positions = new List<Vector3>();
            var groups = new List<(string name, List<Vector3> vertices)>();
            var materials = new List<string>();
            var colors = new Dictionary<string, Color>();
            var lines = new Queue<string>(File.ReadAllLines(path));
            string current = null;
            while (lines.TryDequeue(out var line))
            {
                var part = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (part.Length < 2) continue;
                switch (part[0])
                {
                    case "v":
                        positions.Add(new Vector3(Number(part[1]), Number(part[2]), Number(part[3])));
                        break;
                    case "o":
                    case "g":
                        groups.Add((part[1], new List<Vector3>()));
                        break;
                    case "usemtl":
                        if (!materials.Contains(part[1])) materials.Add(part[1]);
                        break;
                    case "mtllib":
                        var library = Path.Combine(Path.GetDirectoryName(path) ?? "", part[1]);
                        if (File.Exists(library)) Array.ForEach(File.ReadAllLines(library), lines.Enqueue);
                        break;
                    case "newmtl":
                        current = part[1];
                        break;
                    case "Kd":
                        colors[current] = new Color(Number(part[1]), Number(part[2]), Number(part[3]));
                        break;
                    case "f":
                        if (groups.Count == 0) groups.Add(("default", new List<Vector3>()));
                        var corners = part.Skip(1).Select(corner => int.Parse(corner.Split('/')[0], CultureInfo.InvariantCulture))
                            .Select(index => positions[index < 0 ? positions.Count + index : index - 1]).ToArray();
                        for (var i = 1; i < corners.Length - 1; i++)
                            groups[^1].vertices.AddRange(new[] { corners[0], corners[i], corners[i + 1] });
                        break;
                }
            }
            groups.RemoveAll(group => group.vertices.Count == 0);
            if (groups.Count == 0) throw new InvalidDataException("No faces in " + path);

            var root = wrapper ? wrapper : new GameObject(Path.GetFileNameWithoutExtension(path));
            var model = new GameObject(root.name);
            model.transform.SetParent(root.transform, false);
            model.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = root.name, vertices = groups.SelectMany(group => group.vertices).ToArray() };
            model.AddComponent<MeshRenderer>().sharedMaterials = materials.Select(name => new Material(Shader.Find("Standard")) { name = name, color = colors.TryGetValue(name, out var color) ? color : Color.white }).ToArray();
            foreach (var (name, vertices) in groups)
            {
                var child = new GameObject(name);
                child.transform.SetParent(model.transform, false);
                child.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = name, vertices = vertices.ToArray() };
            }
            return root;
        }

        private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
    }
}

namespace TriLibCore.SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }

    public class ItemWithStream
    {
        public string Name { get; set; }
    }

    public static class StandaloneFileBrowser
    {
        /// <summary>Answers with the file queued by EngineHost.QueueFile; with none queued, one item with an empty Name (a cancelled dialog).</summary>
        public static void OpenFilePanelAsync(string title, string directory, ExtensionFilter[] extensions, bool multiselect, Action<IList<ItemWithStream>> cb)
        {
            var file = EngineHost.TakeQueuedFile() ?? "";
            EngineHost.Later(() => cb(new List<ItemWithStream> { new ItemWithStream { Name = file } }));
        }
    }
}
