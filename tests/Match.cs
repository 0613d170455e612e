/*
 * Builds the fixture for each test. A Match first wipes what earlier tests left behind: every
 * registered Object, the static LocalPlayers list and the keyboard. It then sets a render
 * pipeline, points the game root at a fresh temporary folder and captures console output as the
 * mod's log. A test writes bundle files under Root, calls Start to run the mod's initialisation,
 * then calls PressN to run one frame with N held; SpawnFrom chains these steps. Dispose restores
 * the console and deletes the folder, but spawned objects stay registered until the next Match
 * clears them.
 */
using System;
using System.IO;
using System.Linq;
using Il2CppFemur;
using MelonLoader.Utils;
using SpawnPumpkinMod;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using Xunit;

// The stand-ins keep one registry of live objects, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpawnPumpkinTests
{
    /// <summary>
    /// Does the host's part for one test: an empty registry, a fresh game root, the mod as the loader
    /// creates it, and the mod's log.
    /// </summary>
    internal sealed class Match : IDisposable
    {
        /// <summary>
        /// Body spans x -0.8 to 0.8 and y 0 to 1.2, and Stem reaches y 1.5, so the model's longest
        /// side is 1.6; the png line is an asset with no meshes.
        /// </summary>
        public const string SampleBundle = "UnityFS\nassets/pumpkin.fbx Body 0 0.6 0 1.6 1.2 1.6 Stem 0 1.35 0 0.2 0.3 0.2\nassets/pumpkin.png\n";

        private readonly StringWriter log = new StringWriter();
        /// <summary>
        /// This is read in a field initializer, before the constructor redirects Console, so
        /// Dispose can restore the real output.
        /// </summary>
        private readonly TextWriter console = Console.Out;
        private readonly SpawnPumpkin mod = new SpawnPumpkin();

        public Match()
        {
            foreach (var item in Resources.FindObjectsOfTypeAll<UnityEngine.Object>())
            {
                UnityEngine.Object.Destroy(item);
            }

            Actor.LocalPlayers.Clear();
            GraphicsSettings.currentRenderPipeline = new RenderPipelineAsset { name = "URP" };
            Keyboard.current = new Keyboard();
            // Root's initializer has already run, so the temporary folder exists here.
            MelonEnvironment.GameRootDirectory = Root;
            Console.SetOut(log);
        }

        public string Root { get; } = Directory.CreateTempSubdirectory("spawnpumpkin").FullName;

        public string Log => log.ToString();

        public GameObject[] Pumpkins => Named("Spawned Pumpkin");

        public string Write(string path, string text)
        {
            path = Path.Combine(Root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public void Start() => mod.OnInitializeMelon();

        public void PressN()
        {
            Keyboard.current.nKey.wasPressedThisFrame = true;
            mod.OnUpdate();
            Keyboard.current.nKey.wasPressedThisFrame = false;
        }

        public static GameObject[] Named(string name) => Resources.FindObjectsOfTypeAll<GameObject>().Where(o => o.name == name).ToArray();

        /// <summary>Starts with the bundle in UserData, then presses N once beside a local beast at (5, 0, 5).</summary>
        public static GameObject SpawnFrom(string bundle, Action setUp = null)
        {
            // Disposing at return leaves the spawned objects registered, so the returned pumpkin
            // can still be inspected; the next Match wipes it, which keeps Assert.Single true
            // across repeated calls.
            using var match = new Match();
            setUp?.Invoke();
            match.Write("UserData/pumpkinbundle", bundle);
            match.Start();
            Actor.LocalPlayers.Add(Beast(new Vector3(5f, 0f, 5f), isLocal: true));
            match.PressN();
            return Assert.Single(match.Pumpkins);
        }

        public static Material GameMaterial(string shaderName, string materialName = "Game")
        {
            return new Material(new Shader(shaderName, "_BaseColor", "_Color")) { name = materialName };
        }

        public static Actor Beast(Vector3 position, bool isLocal = false)
        {
            var beast = new GameObject("Beast " + position);
            beast.transform.position = position;
            var actor = beast.AddComponent<Actor>();
            actor.IsLocal = isLocal;
            return actor;
        }

        /// <summary>
        /// renderers[0] throws if the model has no renderer; encapsulating that first renderer's
        /// bounds again changes nothing.
        /// </summary>
        public static Bounds ModelBounds(GameObject pumpkin)
        {
            var renderers = pumpkin.GetComponentsInChildren<Renderer>(true);
            var bounds = renderers[0].bounds;
            foreach (var renderer in renderers)
            {
                bounds.Encapsulate(renderer.bounds);
            }

            return bounds;
        }

        public void Dispose()
        {
            Console.SetOut(console);
            Directory.Delete(Root, true);
        }
    }
}
