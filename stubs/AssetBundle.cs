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
        private readonly List<string[]> assets;

        private AssetBundle(List<string[]> assets)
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

            var assets = new List<string[]>();
            foreach (var line in lines.Skip(1).Where(line => line.Length > 0))
            {
                var fields = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // Field 0 is the path; in each mesh, the first field is its name and six numbers follow.
                if ((fields.Length - 1) % 7 != 0 || fields.Where((field, i) => i > 0 && i % 7 != 1).Any(field => !float.TryParse(field, NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
                {
                    return null;
                }

                assets.Add(fields);
            }

            return new AssetBundle(assets);
        }

        public string[] GetAllAssetNames() => assets.Select(fields => fields[0].ToLowerInvariant()).ToArray();

        public T LoadAsset<T>(string name) where T : Object
        {
            var fields = assets.FirstOrDefault(asset => string.Equals(asset[0], name, StringComparison.OrdinalIgnoreCase));
            if (typeof(T) != typeof(GameObject) || fields == null || !(fields[0].EndsWith(".fbx", StringComparison.OrdinalIgnoreCase) || fields[0].EndsWith(".prefab", StringComparison.OrdinalIgnoreCase)))
            {
                return null;
            }

            var root = new GameObject(Path.GetFileNameWithoutExtension(fields[0]));
            for (int i = 1; i < fields.Length; i += 7)
            {
                var number = fields.Skip(i + 1).Take(6).Select(field => float.Parse(field, CultureInfo.InvariantCulture)).ToArray();
                var mesh = new GameObject(fields[i]);
                mesh.transform.SetParent(root.transform, false);
                mesh.AddComponent<MeshRenderer>().localBounds = new Bounds(new Vector3(number[0], number[1], number[2]), new Vector3(number[3], number[4], number[5]));
            }

            return (T)(Object)root;
        }
    }
}
