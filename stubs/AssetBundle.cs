// Stand-in for the Unity engine's asset bundles, reading a text format of its own instead of
// Unity's. Line 1 is "UnityFS", the signature real bundles begin with. Each further line is one
// asset: its path, then zero or more meshes of seven fields each: name, centre x y z, size x y z.
// Loaded as a GameObject, a .fbx or .prefab asset is a root named after the file with one child per
// mesh, each with a MeshRenderer of that local bounds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly List<(string path, List<(string name, Bounds bounds)> meshes)> assets;

        private AssetBundle(List<(string path, List<(string name, Bounds bounds)> meshes)> assets)
        {
            this.assets = assets;
        }

        public static AssetBundle LoadFromFile(string path) => LoadFromMemory(File.ReadAllBytes(path));

        /// <summary>Null for anything that is not a well-formed bundle, as Unity refuses a file it can't read.</summary>
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var lines = Encoding.UTF8.GetString(binary).Split('\n').Select(line => line.Trim()).ToArray();
            if (lines[0] != "UnityFS")
            {
                return null;
            }

            var assets = new List<(string path, List<(string name, Bounds bounds)> meshes)>();
            foreach (var line in lines.Skip(1).Where(line => line.Length > 0))
            {
                // Field 0 is the path; in each mesh, the first field is its name and six numbers follow.
                var fields = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if ((fields.Length - 1) % 7 != 0)
                {
                    return null;
                }

                var meshes = new List<(string name, Bounds bounds)>();
                for (int i = 1; i < fields.Length; i += 7)
                {
                    var number = new float[6];
                    for (int j = 0; j < 6; j++)
                    {
                        if (!float.TryParse(fields[i + 1 + j], NumberStyles.Float, CultureInfo.InvariantCulture, out number[j]))
                        {
                            return null;
                        }
                    }

                    meshes.Add((fields[i], new Bounds(new Vector3(number[0], number[1], number[2]), new Vector3(number[3], number[4], number[5]))));
                }

                assets.Add((fields[0], meshes));
            }

            return new AssetBundle(assets);
        }

        public string[] GetAllAssetNames() => assets.Select(asset => asset.path.ToLowerInvariant()).ToArray();

        public T LoadAsset<T>(string name) where T : Object
        {
            var asset = assets.FirstOrDefault(entry => string.Equals(entry.path, name, StringComparison.OrdinalIgnoreCase));
            if (typeof(T) != typeof(GameObject) || asset.path == null || !(asset.path.EndsWith(".fbx", StringComparison.OrdinalIgnoreCase) || asset.path.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase)))
            {
                return null;
            }

            var root = new GameObject(Path.GetFileNameWithoutExtension(asset.path));
            foreach (var (meshName, bounds) in asset.meshes)
            {
                var mesh = new GameObject(meshName);
                mesh.transform.SetParent(root.transform, false);
                mesh.AddComponent<MeshRenderer>().localBounds = bounds;
            }

            return (T)(Object)root;
        }
    }
}
