// Stand-in for TriLib (TriLibCore model loading, Wavefront OBJ only, and TriLibCore.SFB's file dialog, answered by the file that the host queued with EngineHost.QueueFile).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace TriLibCore
{
    public class AssetLoaderOptions { }

    public class AssetLoaderContext
    {
        public GameObject RootGameObject;
    }

    public interface IContextualizedError { }

    public class ContextualizedError : Exception, IContextualizedError
    {
        public ContextualizedError(Exception innerException) : base(innerException.Message, innerException) { }
    }

    public static class AssetLoader
    {
        public static AssetLoaderOptions CreateDefaultLoaderOptions(bool generateAssets) => new AssetLoaderOptions();

        /// <summary>
        /// Here onProgress is never called and the options and wrapperGameObject are ignored;
        /// TriLib reports progress and makes the loaded root a child of wrapperGameObject.
        /// </summary>
        public static AssetLoaderContext LoadModelFromFile(string path, Action<AssetLoaderContext> onLoad, Action<AssetLoaderContext> onMaterialsLoad,
            Action<AssetLoaderContext, float> onProgress, Action<IContextualizedError> onError, GameObject wrapperGameObject, AssetLoaderOptions assetLoaderOptions)
        {
            var context = new AssetLoaderContext();
            EngineHost.Later(() =>
            {
                try
                {
                    context.RootGameObject = ReadObj(path);
                }
                catch (Exception e)
                {
                    onError(new ContextualizedError(e));
                    return;
                }
                onLoad(context);
                EngineHost.Later(() => onMaterialsLoad(context));
            });
            return context;
        }

        // root > model (MeshFilter, MeshRenderer with a material per usemtl) > one child per object/group with its MeshFilter (meshes only keep bounds)
        private static GameObject ReadObj(string path)
        {
            var positions = new List<Vector3>();
            var groups = new List<(string name, List<Vector3> vertices)>();
            var materials = new List<string>();
            foreach (var line in File.ReadAllLines(path))
            {
                var part = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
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
                    case "f":
                        if (groups.Count == 0) groups.Add(("default", new List<Vector3>()));
                        groups[^1].vertices.AddRange(part.Skip(1).Select(corner => positions[int.Parse(corner.Split('/')[0]) - 1]));
                        break;
                }
            }
            groups.RemoveAll(group => group.vertices.Count == 0);
            if (groups.Count == 0) throw new InvalidDataException("No faces in " + path);

            var root = new GameObject(Path.GetFileNameWithoutExtension(path));
            var model = new GameObject(root.name);
            model.transform.SetParent(root.transform, false);
            model.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = root.name, vertices = positions.ToArray() };
            // Materials get only the usemtl names and no .mtl file is read; TriLib loads their
            // colors and textures.
            model.AddComponent<MeshRenderer>().sharedMaterials = materials.Select(name => new Material(Shader.Find("Standard")) { name = name }).ToArray();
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
    public record struct ExtensionFilter(string Name, params string[] Extensions);

    public class ItemWithStream
    {
        public string Name { get; set; }
    }

    public static class StandaloneFileBrowser
    {
        // With no file queued: one item with an empty Name, a cancelled dialog.
        public static void OpenFilePanelAsync(string title, string directory, ExtensionFilter[] extensions, bool multiselect, Action<IList<ItemWithStream>> cb)
        {
            var file = EngineHost.QueuedFile ?? "";
            EngineHost.QueueFile(null);
            EngineHost.Later(() => cb(new List<ItemWithStream> { new ItemWithStream { Name = file } }));
        }
    }
}
