/*
 * Checks the mod end to end through Match. The tests cover what Start builds from a bundle, where
 * N spawns a pumpkin and what it carries, which files the bundle search takes, and which model and
 * game material are used. They also check how the spawn point falls back as beasts or the camera
 * go inactive, and how the model is scaled. Positions are compared as two-decimal Vector3 strings.
 */
using System.Linq;
using Il2Cpp;
using Il2CppFemur;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace SpawnPumpkinTests
{
    public class SpawnPumpkinTests
    {
        [Fact]
        public void StartKeepsAnInactiveTemplateOfTheBundledModel()
        {
            using var match = new Match();
            match.Write("UserData/pumpkinbundle", Match.SampleBundle);
            match.Start();

            // Named searches inactive objects too, which is needed because the template is kept
            // inactive.
            var template = Assert.Single(Match.Named("SpawnPumpkin Template"));
            Assert.False(template.activeInHierarchy);
            // Renderers come in child order, which follows the mesh order on the bundle line.
            Assert.Equal(new[] { "Body", "Stem" }, template.GetComponentsInChildren<Renderer>(true).Select(r => r.name));
        }

        [Fact]
        public void PressingNDropsAGrabbablePumpkinAboveTheLocalBeast()
        {
            var pumpkin = Match.SpawnFrom(Match.SampleBundle);

            Assert.True(pumpkin.activeInHierarchy);
            // The beast stands at (5, 0, 5), so the pumpkin starts 2.5 above it.
            Assert.Equal("(5.00, 2.50, 5.00)", pumpkin.transform.position.ToString());
            var collider = Assert.Single(pumpkin.GetComponentsInChildren<SphereCollider>(true));
            Assert.Equal(0.4f, collider.radius);
            var rigidbody = Assert.Single(pumpkin.GetComponentsInChildren<Rigidbody>(true));
            Assert.Equal(2f, rigidbody.mass);
            Assert.True(rigidbody.useGravity);
            var light = Assert.Single(pumpkin.GetComponentsInChildren<Light>(true));
            Assert.Equal(LightType.Point, light.type);
            var interactable = Assert.Single(pumpkin.GetComponentsInChildren<InteractableObject>(true));
            Assert.Same(collider, interactable.interactableObjectData.mainCollider);
            Assert.Same(collider, Assert.Single(interactable.interactableObjectData.cachedColliders));
            Assert.Same(rigidbody, interactable.interactableObjectData.cachedRigidbody);
            Assert.Same(interactable, Assert.Single(pumpkin.GetComponentsInChildren<InteractableObjectReference>(true)).interactableObject);
            var size = Match.ModelBounds(pumpkin).size;
            // The sample's longest side is 1.6, so a result of 0.8 means the model was scaled by
            // 0.5; four decimals absorb float rounding.
            Assert.Equal(0.8f, Mathf.Max(size.x, Mathf.Max(size.y, size.z)), 4);
        }

        [Fact]
        public void BundleSearchPrefersUserDataPassesOverBadFilesAndRetriesOnN()
        {
            using (var match = new Match())
            {
                var userData = match.Write("UserData/pumpkinbundle", Match.SampleBundle);
                match.Write("Mods/pumpkinbundle", Match.SampleBundle);
                match.Start();
                Assert.Contains("Bundle loaded from: " + userData, match.Log);
            }

            using (var match = new Match())
            {
                // This file is empty, so the log must report it as empty and skip it.
                match.Write("UserData/pumpkinbundle", "");
                // Its first line is not UnityFS, so the stub's LoadFromMemory gives null and the
                // mod logs a refusal.
                match.Write("UserData/pumpkinbundle.txt", "not a bundle");
                var manifest = match.Write("UserData/pumpkinbundle.manifest", Match.SampleBundle);
                var mods = match.Write("Mods/SpawnPumpkin/pumpkinbundle", Match.SampleBundle);
                match.Start();
                Assert.Contains("File is empty. Skipping.", match.Log);
                Assert.Contains("Unity refused to load this file.", match.Log);
                // The .manifest file holds a valid bundle yet is never named in the log, and the
                // search goes on to Mods/SpawnPumpkin.
                Assert.DoesNotContain(manifest, match.Log);
                Assert.Contains("Bundle loaded from: " + mods, match.Log);
            }

            using (var match = new Match())
            {
                Actor.LocalPlayers.Add(Match.Beast(Vector3.zero, isLocal: true));
                match.Start();
                // No bundle exists at Start, so N spawns nothing; once one is written, the next N
                // loads it and spawns.
                match.PressN();
                Assert.Empty(match.Pumpkins);
                match.Write("UserData/pumpkinbundle", Match.SampleBundle);
                match.PressN();
                Assert.Single(match.Pumpkins);
            }
        }

        [Fact]
        public void ModelLookupFallsBackToTheFirstModelInTheBundle()
        {
            using (var match = new Match())
            {
                // There is no pumpkin.fbx here. The png is skipped because LoadAsset gives null
                // for a non-model path, and the first model, Gourd, is taken over the later
                // Squash.
                match.Write("UserData/pumpkinbundle", "UnityFS\nassets/pumpkin.png\nassets/gourd.prefab Gourd 0 0 0 1 1 1\nassets/squash.fbx Squash 0 0 0 1 1 1\n");
                match.Start();
                var template = Assert.Single(Match.Named("SpawnPumpkin Template"));
                Assert.Equal("Gourd", Assert.Single(template.GetComponentsInChildren<Renderer>(true)).name);
            }

            using (var match = new Match())
            {
                match.Write("UserData/pumpkinbundle", "UnityFS\nassets/pumpkin.png\n");
                match.Start();
                Assert.Empty(Match.Named("SpawnPumpkin Template"));
            }
        }

        [Fact]
        public void MaterialsCopyTheBestLitGameMaterialAndColourTheStemGreen()
        {
            const string Lit = "Universal Render Pipeline/Lit";
            const string SimpleLit = "Universal Render Pipeline/Simple Lit";

            // Reads the shader of the first renderer's first material, the Body's in the sample
            // bundle.
            static string ShaderOf(GameObject pumpkin) => pumpkin.GetComponentsInChildren<Renderer>(true)[0].sharedMaterials[0].shader.name;

            var pumpkin = Match.SpawnFrom(Match.SampleBundle, () =>
            {
                // Lit is created last, so it wins by preference, not by coming first.
                Match.GameMaterial("Standard");
                Match.GameMaterial(SimpleLit);
                Match.GameMaterial(Lit);
            });
            Assert.Equal(Lit, ShaderOf(pumpkin));
            var renderers = pumpkin.GetComponentsInChildren<Renderer>(true);
            // Exact equality holds because the stub stores the Color passed to SetColor and
            // compares fields exactly.
            Assert.Equal(new Color(0.8f, 0.19f, 0.015f, 1f), renderers.Single(r => r.name == "Body").sharedMaterials[0].GetColor("_BaseColor"));
            Assert.Equal(new Color(0.12f, 0.22f, 0.045f, 1f), renderers.Single(r => r.name == "Stem").sharedMaterials[0].GetColor("_BaseColor"));

            Assert.Equal(SimpleLit, ShaderOf(Match.SpawnFrom(Match.SampleBundle, () =>
            {
                // A Lit material with this name is passed over, so the Simple Lit one is copied.
                Match.GameMaterial(Lit, "SpawnPumpkin Orange Lit");
                Match.GameMaterial(SimpleLit);
            })));

            // Under a pipeline, Standard is never taken: Shader.Find makes a Lit material instead.
            Assert.Equal(Lit, ShaderOf(Match.SpawnFrom(Match.SampleBundle, () =>
            {
                Match.GameMaterial("Standard");
                new Shader(Lit, "_BaseColor");
            })));

            Assert.Equal("Standard", ShaderOf(Match.SpawnFrom(Match.SampleBundle, () =>
            {
                GraphicsSettings.currentRenderPipeline = null;
                Match.GameMaterial("Standard");
            })));
        }

        [Fact]
        public void SpawnFallsBackFromLocalPlayerToLocalActorToAnyActorToCamera()
        {
            using var match = new Match();
            match.Write("UserData/pumpkinbundle", Match.SampleBundle);
            match.Start();
            // The beasts are made after Start; only player is in LocalPlayers, and first is
            // neither local nor a player.
            var first = Match.Beast(new Vector3(1f, 0f, 0f));
            var local = Match.Beast(new Vector3(2f, 0f, 0f), isLocal: true);
            var player = Match.Beast(new Vector3(3f, 0f, 0f), isLocal: true);
            Actor.LocalPlayers.Add(player);
            var camera = new GameObject("Camera");
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0f, 1f, -10f);

            string NextSpawn()
            {
                match.PressN();
                // Named keeps registry order, in which each new object is appended, so Last is the
                // newest pumpkin.
                return match.Pumpkins.Last().transform.position.ToString();
            }

            // Each spawn sits 2.5 above the chosen beast, at x = 3, then 2, then 1.
            Assert.Equal("(3.00, 2.50, 0.00)", NextSpawn());
            player.gameObject.SetActive(false);
            Assert.Equal("(2.00, 2.50, 0.00)", NextSpawn());
            local.gameObject.SetActive(false);
            Assert.Equal("(1.00, 2.50, 0.00)", NextSpawn());
            first.gameObject.SetActive(false);
            // With no active beast, the camera at (0, 1, -10) is used and the pumpkin appears at z
            // = -7, 3 beyond it along +Z, the stub's fixed forward.
            Assert.Equal("(0.00, 1.00, -7.00)", NextSpawn());
            camera.SetActive(false);
            match.PressN();
            // The camera is inactive too, so no fifth pumpkin is made and the count stays 4.
            Assert.Equal(4, match.Pumpkins.Length);
            Assert.Contains("No beast or camera found", match.Log);
        }

        [Fact]
        public void ModelIsScaledToItsLongestSideAndCentredOnTheRoot()
        {
            // One mesh of size (2, 4, 1) centred at (3, 1, -2): scaling the longest side, 4, to
            // 0.8 gives a factor of 0.2 and a size of (0.4, 0.8, 0.2), and the offset centre must
            // land on the root.
            var pumpkin = Match.SpawnFrom("UnityFS\nassets/pumpkin.fbx Gourd 3 1 -2 2 4 1\n");
            var bounds = Match.ModelBounds(pumpkin);
            Assert.Equal("(0.40, 0.80, 0.20)", bounds.size.ToString());
            Assert.Equal(pumpkin.transform.position.ToString(), bounds.center.ToString());

            // A model with no meshes still gets an object named Pumpkin Model with a scale of 0.2
            // on each axis.
            Match.SpawnFrom("UnityFS\nassets/pumpkin.prefab\n");
            Assert.Equal("(0.20, 0.20, 0.20)", Assert.Single(Match.Named("Pumpkin Model")).transform.localScale.ToString());
        }
    }
}
