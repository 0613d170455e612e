/*
 * A mod that loads a pumpkin model from an asset bundle and, each time N is pressed, spawns a
 * physics pumpkin above the local actor or in front of a camera. Loading tries an embedded
 * resource first, then bundle files found on disk. The model is kept as an inactive template that
 * survives scene loads. Each spawn clones that template, gives it generated opaque lit materials,
 * scales it to a fixed size and wraps it in a root object that holds a sphere collider, rigidbody,
 * point light and the game's interactable components. The bundle, template, chosen material
 * template and a log-once flag are cached in fields between calls, and loading is retried on a
 * later key press if it fails.
 */
using Il2Cpp;
using Il2CppFemur;
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using MelonLoader;
using MelonLoader.Utils;
using UnityEngine;
using UnityEngine.Rendering;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

[assembly: MelonInfo(typeof(SpawnPumpkinMod.SpawnPumpkin), "SpawnPumpkin", "1.0.0", "SpawnPumpkin developers")]

namespace SpawnPumpkinMod
{
    /// <summary>
    /// Holds the loaded bundle, the model template and the material template for the whole session;
    /// each is filled once and then reused by later spawns.
    /// </summary>
    public class SpawnPumpkin : MelonMod
    {
        /// <summary>
        /// Used two ways: as a case-insensitive substring of embedded resource names, and as the
        /// filename prefix in the disk search pattern.
        /// </summary>
        private const string BundleName = "pumpkinbundle";
        /// <summary>
        /// Tried first by FindModelInBundle; if it yields nothing, every .fbx or .prefab asset in
        /// the bundle is tried in listed order.
        /// </summary>
        private const string ModelAssetPath = "assets/pumpkin.fbx";
        /// <summary>
        /// Size in world units of the largest side of the spawned model's combined renderer bounds
        /// after scaling; the sphere collider radius of 0.4 is half of this.
        /// </summary>
        private const float TargetSize = 0.8f;
        /// <summary>
        /// Vertical offset from the actor's transform position; an actor at (10, 0, 5) gives a
        /// spawn point of (10, 2.5, 5).
        /// </summary>
        private const float SpawnHeight = 2.5f;

        /// <summary>
        /// Kept once loaded, so a retry after a model lookup failure goes straight to
        /// FindModelInBundle without searching for the bundle again.
        /// </summary>
        private AssetBundle pumpkinBundle;
        /// <summary>
        /// Inactive copy of the bundle model that survives scene loads; a non-null value means
        /// loading finished, and every spawn clones it.
        /// </summary>
        private GameObject pumpkinTemplate;
        /// <summary>
        /// Set only when the material scan finds a match; while it stays null, every CreateMaterial
        /// call scans all loaded materials again.
        /// </summary>
        private Material litTemplate;
        /// <summary>
        /// Ensures the render pipeline name is logged only on the first IsScriptableRenderPipeline
        /// call that gets past the pipeline lookup.
        /// </summary>
        private bool pipelineLogged;

        /// <summary>
        /// Loads at startup so the first key press is fast; a failure here is not fatal because
        /// SpawnPumpkinObject calls EnsurePumpkinLoaded again.
        /// </summary>
        public override void OnInitializeMelon()
        {
            MelonLogger.Msg("[SpawnPumpkin] Starting version 1.0.0.");
            MelonLogger.Msg("[SpawnPumpkin] Unity version: " + Application.unityVersion);
            MelonLogger.Msg("[SpawnPumpkin] MelonLoader version: " + typeof(MelonMod).Assembly.GetName().Version);
            EnsurePumpkinLoaded();
        }

        /// <summary>
        /// Runs every frame; Keyboard.current is null when the input system has no keyboard device,
        /// so it is checked before reading the key.
        /// </summary>
        public override void OnUpdate()
        {
            // Check if the N key is pressed
            if (UnityEngine.InputSystem.Keyboard.current != null && UnityEngine.InputSystem.Keyboard.current.nKey.wasPressedThisFrame)
            {
                // wasPressedThisFrame is true only on the frame the key goes down, so holding N
                // spawns a single pumpkin.
                SpawnPumpkinObject();
            }
        }

        /// <summary>
        /// Returns the first embedded resource whose name contains BundleName, does not end in
        /// .manifest, and that Unity accepts as a bundle; returns null otherwise. An exception
        /// anywhere ends the whole search and also yields null.
        /// </summary>
        private AssetBundle LoadEmbeddedBundle()
        {
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                string[] resourceNames = assembly.GetManifestResourceNames();
                MelonLogger.Msg("[SpawnPumpkin] Embedded resources: " + resourceNames.Length);

                foreach (var resourceName in resourceNames)
                {
                    MelonLogger.Msg("[SpawnPumpkin] Embedded resource: " + resourceName);
                    // Manifest files are the text companions Unity writes next to built bundles,
                    // not bundles themselves, so they are skipped.
                    if (resourceName.IndexOf(BundleName, StringComparison.OrdinalIgnoreCase) < 0 || resourceName.EndsWith(".manifest", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                    {
                        // GetManifestResourceStream returns null when the resource cannot be
                        // opened; the next name is tried.
                        if (stream == null)
                        {
                            continue;
                        }

                        byte[] data;
                        using (var memory = new MemoryStream())
                        {
                            // AssetBundle.LoadFromMemory takes a byte array, so the whole resource
                            // is buffered first.
                            stream.CopyTo(memory);
                            data = memory.ToArray();
                        }

                        MelonLogger.Msg("[SpawnPumpkin] Loading embedded bundle (" + data.Length + " bytes).");
                        // A null result, for example when the same bundle is already loaded, falls
                        // through to the warning, and the loop moves on to the next matching
                        // resource.
                        var bundle = AssetBundle.LoadFromMemory(data);
                        if (bundle != null)
                        {
                            MelonLogger.Msg("[SpawnPumpkin] Embedded bundle loaded.");
                            return bundle;
                        }

                        MelonLogger.Warning("[SpawnPumpkin] Embedded bundle failed to load. It may already be loaded, or it was built with a different Unity version.");
                    }
                }
            }
            catch (Exception e)
            {
                MelonLogger.Warning("[SpawnPumpkin] Embedded bundle error:\n" + e);
            }

            return null;
        }

        /// <summary>
        /// Pairs a folder with whether its subfolders are searched; null or empty paths are dropped
        /// so the search loop never tests an empty folder name.
        /// </summary>
        private void AddSearchDirectory(List<KeyValuePair<string, bool>> directories, string path, bool recursive)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            directories.Add(new KeyValuePair<string, bool>(path, recursive));
        }

        /// <summary>
        /// Builds the candidate list in priority order: UserData, Mods, the game root, then the mod
        /// assembly's folder. Each lookup has its own try so a throwing path property skips only
        /// that folder. The list order decides which file LoadBundleFromFiles tries first.
        /// </summary>
        private List<string> FindBundleFiles()
        {
            var files = new List<string>();
            // Recursive folders can overlap, for example when the assembly folder sits under Mods,
            // so the same file would appear twice; the set drops repeats, ignoring case.
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var directories = new List<KeyValuePair<string, bool>>();

            try
            {
                AddSearchDirectory(directories, MelonEnvironment.UserDataDirectory, true);
            }
            catch
            {
            }

            try
            {
                AddSearchDirectory(directories, MelonEnvironment.ModsDirectory, true);
            }
            catch
            {
            }

            try
            {
                // Only the top level of the game root is searched; its subfolders are not.
                AddSearchDirectory(directories, MelonEnvironment.GameRootDirectory, false);
            }
            catch
            {
            }

            try
            {
                // Location is an empty string when the assembly was loaded from bytes rather than
                // from a file, so that case adds no folder.
                string assemblyLocation = Assembly.GetExecutingAssembly().Location;
                if (!string.IsNullOrEmpty(assemblyLocation))
                {
                    AddSearchDirectory(directories, Path.GetDirectoryName(assemblyLocation), true);
                }
            }
            catch
            {
            }

            foreach (var directory in directories)
            {
                string folder = directory.Key;
                MelonLogger.Msg("[SpawnPumpkin] Searching: " + folder + (directory.Value ? " (including subfolders)" : ""));

                if (!Directory.Exists(folder))
                {
                    MelonLogger.Warning("[SpawnPumpkin] Folder does not exist: " + folder);
                    continue;
                }

                try
                {
                    var searchOption = directory.Value ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                    // The pattern matches any name that starts with the bundle name, such as
                    // pumpkinbundle, pumpkinbundle.txt or pumpkinbundle_old.
                    foreach (var file in Directory.GetFiles(folder, BundleName + "*", searchOption))
                    {
                        string extension = Path.GetExtension(file).ToLowerInvariant();
                        // Drops manifests and source or build files whose names start with the
                        // bundle name; pumpkinbundle.manifest is skipped, and a name with no
                        // extension is kept.
                        if (extension == ".manifest" || extension == ".dll" || extension == ".cs" || extension == ".csproj")
                        {
                            continue;
                        }

                        // HashSet.Add returns false for a path already seen, so each file is
                        // listed once in first-found order.
                        if (seen.Add(file))
                        {
                            files.Add(file);
                        }
                    }
                }
                catch (Exception e)
                {
                    MelonLogger.Warning("[SpawnPumpkin] Could not search " + folder + ": " + e.Message);
                }
            }

            return files;
        }

        /// <summary>
        /// Tries each candidate in search order and returns the first bundle Unity loads; a file
        /// that is empty, refused or throws is logged and the next one is tried. Returns null when
        /// none load.
        /// </summary>
        private AssetBundle LoadBundleFromFiles()
        {
            var files = FindBundleFiles();
            if (files.Count == 0)
            {
                MelonLogger.Error("[SpawnPumpkin] No file named 'pumpkinbundle' was found. Put it in the game's UserData folder. Make sure Windows is not hiding a file extension such as .txt.");
                return null;
            }

            foreach (var file in files)
            {
                try
                {
                    var info = new FileInfo(file);
                    MelonLogger.Msg("[SpawnPumpkin] Trying file: " + file + " (" + info.Length + " bytes)");
                    // An empty file cannot be a bundle, so it is skipped without calling Unity.
                    if (info.Length == 0)
                    {
                        MelonLogger.Warning("[SpawnPumpkin] File is empty. Skipping.");
                        continue;
                    }

                    // LoadFromFile returns null rather than throwing when Unity cannot use the
                    // file, which leads to the warning below.
                    var bundle = AssetBundle.LoadFromFile(file);
                    if (bundle != null)
                    {
                        MelonLogger.Msg("[SpawnPumpkin] Bundle loaded from: " + file);
                        return bundle;
                    }

                    MelonLogger.Warning("[SpawnPumpkin] Unity refused to load this file. It may be corrupted, already loaded, or built with a different Unity version. Game Unity version: " + Application.unityVersion);
                }
                catch (Exception e)
                {
                    MelonLogger.Warning("[SpawnPumpkin] Error loading " + file + ":\n" + e);
                }
            }

            return null;
        }

        /// <summary>
        /// Logs every asset name, then tries ModelAssetPath, then each .fbx or .prefab asset in
        /// turn. Returns the first GameObject found, or null when the bundle has no names or
        /// nothing loads as a GameObject.
        /// </summary>
        private GameObject FindModelInBundle(AssetBundle bundle)
        {
            var assetNames = bundle.GetAllAssetNames();
            if (assetNames == null || assetNames.Length == 0)
            {
                MelonLogger.Error("[SpawnPumpkin] Bundle contains no named assets.");
                return null;
            }

            foreach (var assetName in assetNames)
            {
                MelonLogger.Msg("[SpawnPumpkin] Bundle asset: " + assetName);
            }

            var model = bundle.LoadAsset<GameObject>(ModelAssetPath);
            if (model != null)
            {
                return model;
            }

            MelonLogger.Warning("[SpawnPumpkin] Expected asset path failed. Trying every model or prefab in the bundle.");
            foreach (var assetName in assetNames)
            {
                // Only model and prefab files can hold a GameObject, so other asset types are not
                // tried.
                if (!assetName.EndsWith(".fbx", StringComparison.OrdinalIgnoreCase) && !assetName.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                model = bundle.LoadAsset<GameObject>(assetName);
                if (model != null)
                {
                    MelonLogger.Msg("[SpawnPumpkin] Using asset: " + assetName);
                    return model;
                }
            }

            return null;
        }

        /// <summary>
        /// Safe to call repeatedly: returns at once when the template exists. Otherwise it fills
        /// pumpkinBundle, embedded resource first and disk files second, then builds the template.
        /// Returns false on any failure and leaves the fields so a later call can retry.
        /// </summary>
        private bool EnsurePumpkinLoaded()
        {
            if (pumpkinTemplate != null)
            {
                return true;
            }

            try
            {
                if (pumpkinBundle == null)
                {
                    pumpkinBundle = LoadEmbeddedBundle();
                }

                if (pumpkinBundle == null)
                {
                    pumpkinBundle = LoadBundleFromFiles();
                }

                if (pumpkinBundle == null)
                {
                    MelonLogger.Error("[SpawnPumpkin] Could not load the pumpkin bundle.");
                    return false;
                }

                var pumpkinPrefab = FindModelInBundle(pumpkinBundle);
                if (pumpkinPrefab == null)
                {
                    MelonLogger.Error("[SpawnPumpkin] Pumpkin model could not be loaded from the bundle.");
                    return false;
                }

                // DontUnloadUnusedAsset keeps the bundle asset from being released by
                // Resources.UnloadUnusedAssets while the mod still holds it.
                pumpkinPrefab.hideFlags = HideFlags.DontUnloadUnusedAsset;
                // The template is a scene copy of the bundle asset so it can be kept across scene
                // loads with DontDestroyOnLoad; spawns clone this copy.
                pumpkinTemplate = UnityEngine.Object.Instantiate(pumpkinPrefab);
                pumpkinTemplate.name = "SpawnPumpkin Template";
                pumpkinTemplate.hideFlags = HideFlags.DontUnloadUnusedAsset;
                // Inactive so the template never renders or runs in a scene; clones start inactive
                // too, which is why SpawnPumpkinObject activates each one.
                pumpkinTemplate.SetActive(false);
                UnityEngine.Object.DontDestroyOnLoad(pumpkinTemplate);

                MelonLogger.Msg("[SpawnPumpkin] Model template ready. Press N in a match to spawn a pumpkin.");
                return true;
            }
            catch (Exception e)
            {
                MelonLogger.Error("[SpawnPumpkin] Loading failed:\n" + e);
                return false;
            }
        }

        /// <summary>
        /// A non-null currentRenderPipeline means a scriptable pipeline asset is active; null means
        /// the built-in pipeline. If reading it throws, the method reports false.
        /// </summary>
        private bool IsScriptableRenderPipeline()
        {
            bool usingSrp = false;
            try
            {
                var pipeline = GraphicsSettings.currentRenderPipeline;
                usingSrp = pipeline != null;
                if (!pipelineLogged)
                {
                    pipelineLogged = true;
                    MelonLogger.Msg("[SpawnPumpkin] Render pipeline: " + (usingSrp ? pipeline.name : "Built-in"));
                }
            }
            catch (Exception e)
            {
                MelonLogger.Warning("[SpawnPumpkin] Could not read render pipeline: " + e.Message);
            }

            return usingSrp;
        }

        /// <summary>
        /// Ranks a shader name for use as the pumpkin's base material; 0 means unusable. Examples:
        /// URP or HDRP Lit gives 100, any other name ending in /Lit gives 90, URP Simple Lit gives
        /// 80, and Standard gives 70 only under the built-in pipeline.
        /// </summary>
        private static int ScoreShaderName(string shaderName, bool usingSrp)
        {
            if (string.IsNullOrEmpty(shaderName))
            {
                return 0;
            }

            if (shaderName == "Universal Render Pipeline/Lit" || shaderName == "HDRP/Lit")
            {
                return 100;
            }

            // A name such as Shader Graphs/Lit scores 90, but any name containing Unlit anywhere,
            // in any case, scores 0.
            if (shaderName.EndsWith("/Lit", StringComparison.Ordinal) && shaderName.IndexOf("Unlit", StringComparison.OrdinalIgnoreCase) < 0)
            {
                return 90;
            }

            if (shaderName == "Universal Render Pipeline/Simple Lit")
            {
                return 80;
            }

            if (shaderName == "Standard")
            {
                // Under a scriptable pipeline the built-in Standard shader scores 0, so it can
                // never be picked there.
                return usingSrp ? 0 : 70;
            }

            return 0;
        }

        /// <summary>
        /// Scans every loaded material, keeps the one whose shader scores highest, and caches it in
        /// litTemplate. Returns null when no material scores above 0 or the scan throws; nothing is
        /// cached then, so the next call scans again.
        /// </summary>
        private Material GetLitTemplate()
        {
            if (litTemplate != null)
            {
                return litTemplate;
            }

            bool usingSrp = IsScriptableRenderPipeline();
            try
            {
                Material bestMaterial = null;
                int bestScore = 0;
                var materials = Resources.FindObjectsOfTypeAll<Material>();
                MelonLogger.Msg("[SpawnPumpkin] Loaded materials scanned: " + materials.Length);

                foreach (var material in materials)
                {
                    // Materials this mod creates are named with the SpawnPumpkin prefix and are
                    // skipped, so a generated material never becomes the template.
                    if (material == null || material.shader == null || material.name.StartsWith("SpawnPumpkin"))
                    {
                        continue;
                    }

                    // CreateMaterial sets the color through _BaseColor or _Color, so a material
                    // with neither is not a usable template.
                    if (!material.HasProperty("_BaseColor") && !material.HasProperty("_Color"))
                    {
                        continue;
                    }

                    int score = ScoreShaderName(material.shader.name, usingSrp);
                    // The strict comparison keeps the first material found among equal scores and
                    // never picks a score of 0, since bestScore starts at 0.
                    if (score > bestScore)
                    {
                        bestScore = score;
                        bestMaterial = material;
                    }
                }

                if (bestMaterial != null)
                {
                    MelonLogger.Msg("[SpawnPumpkin] Using material template '" + bestMaterial.name + "' with shader '" + bestMaterial.shader.name + "'.");
                    litTemplate = bestMaterial;
                    return litTemplate;
                }

                MelonLogger.Warning("[SpawnPumpkin] No loaded Lit material found.");
            }
            catch (Exception e)
            {
                MelonLogger.Error("[SpawnPumpkin] Material search failed:\n" + e);
            }

            return null;
        }

        /// <summary>
        /// Builds an opaque, untextured, double-sided material in the given color. The shader comes
        /// from a copy of the lit template, or else from the first supported shader in a fallback
        /// list. Returns null when neither source gives a shader.
        /// </summary>
        private Material CreateMaterial(string name, Color color)
        {
            Material material = null;
            var template = GetLitTemplate();

            if (template != null)
            {
                // Copying the template brings along its shader and current settings; the template
                // itself is not changed by the edits below.
                material = new Material(template);
            }
            else
            {
                // Fallbacks are tried in this order; Standard is skipped under a scriptable
                // pipeline, matching the score of 0 it gets in ScoreShaderName.
                string[] shaderNames = { "Universal Render Pipeline/Lit", "Universal Render Pipeline/Simple Lit", "HDRP/Lit", "Standard", "Legacy Shaders/Diffuse" };
                bool usingSrp = IsScriptableRenderPipeline();
                foreach (var shaderName in shaderNames)
                {
                    if (usingSrp && shaderName == "Standard")
                    {
                        continue;
                    }

                    Shader shader = Shader.Find(shaderName);
                    // isSupported is false when the shader cannot run on the current hardware and
                    // settings, so such shaders are passed over.
                    if (shader != null && shader.isSupported)
                    {
                        MelonLogger.Warning("[SpawnPumpkin] Falling back to Shader.Find: " + shaderName);
                        material = new Material(shader);
                        break;
                    }
                }
            }

            if (material == null)
            {
                MelonLogger.Error("[SpawnPumpkin] Could not create any material.");
                return null;
            }

            material.name = name;

            // Clears every texture slot the copied template may have filled, so only the flat
            // color shows.
            foreach (var textureName in new[] { "_BaseMap", "_MainTex", "_BumpMap", "_EmissionMap", "_MetallicGlossMap", "_OcclusionMap", "_ParallaxMap", "_DetailMask", "_DetailAlbedoMap", "_DetailNormalMap" })
            {
                if (material.HasProperty(textureName))
                {
                    material.SetTexture(textureName, null);
                }
            }

            // Turns off emission, alpha testing, transparency, normal, parallax and detail
            // features that a copied template might have enabled.
            foreach (var keyword in new[] { "_EMISSION", "_ALPHATEST_ON", "_ALPHAPREMULTIPLY_ON", "_ALPHAMODULATE_ON", "_SURFACE_TYPE_TRANSPARENT", "_NORMALMAP", "_PARALLAXMAP", "_DETAIL_MULX2", "_DETAIL_SCALED" })
            {
                material.DisableKeyword(keyword);
            }

            // Each property is set only if present, covering URP, built-in Standard and HDRP
            // names; _Surface 0 and _Mode 0 select opaque, and _Cull 0 turns culling off.
            if (material.HasProperty("_Surface"))
            {
                material.SetFloat("_Surface", 0f);
            }
            if (material.HasProperty("_AlphaClip"))
            {
                material.SetFloat("_AlphaClip", 0f);
            }
            if (material.HasProperty("_Cutoff"))
            {
                material.SetFloat("_Cutoff", 0f);
            }
            if (material.HasProperty("_Mode"))
            {
                material.SetFloat("_Mode", 0f);
            }
            if (material.HasProperty("_SrcBlend"))
            {
                // A source blend of One and destination blend of Zero give plain opaque output,
                // with depth writing turned on below.
                material.SetFloat("_SrcBlend", 1f);
            }
            if (material.HasProperty("_DstBlend"))
            {
                material.SetFloat("_DstBlend", 0f);
            }
            if (material.HasProperty("_ZWrite"))
            {
                material.SetFloat("_ZWrite", 1f);
            }
            if (material.HasProperty("_Cull"))
            {
                material.SetFloat("_Cull", 0f);
            }
            if (material.HasProperty("_CullMode"))
            {
                material.SetFloat("_CullMode", 0f);
            }
            if (material.HasProperty("_DoubleSidedEnable"))
            {
                material.SetFloat("_DoubleSidedEnable", 1f);
            }

            material.SetOverrideTag("RenderType", "Opaque");
            // Queue 2000 is Unity's Geometry queue, where opaque objects draw.
            material.renderQueue = 2000;

            if (material.HasProperty("_BaseColor"))
            {
                material.SetColor("_BaseColor", color);
            }
            if (material.HasProperty("_Color"))
            {
                material.SetColor("_Color", color);
            }
            // Smoothness and metallic are set under both URP and Standard property names to give a
            // mostly matte, non-metallic surface.
            if (material.HasProperty("_Smoothness"))
            {
                material.SetFloat("_Smoothness", 0.3f);
            }
            if (material.HasProperty("_Glossiness"))
            {
                material.SetFloat("_Glossiness", 0.3f);
            }
            if (material.HasProperty("_Metallic"))
            {
                material.SetFloat("_Metallic", 0f);
            }
            if (material.HasProperty("_BumpScale"))
            {
                material.SetFloat("_BumpScale", 0f);
            }

            return material;
        }

        /// <summary>
        /// Gives each renderer in the model, including inactive ones, its own new material: green
        /// if its name contains stem in any case, orange otherwise. Renderers whose material cannot
        /// be created keep their original materials.
        /// </summary>
        private void ApplyLitMaterials(GameObject model)
        {
            var renderers = model.GetComponentsInChildren<Renderer>(true);
            MelonLogger.Msg("[SpawnPumpkin] Renderer count: " + renderers.Length);

            foreach (var renderer in renderers)
            {
                if (renderer == null)
                {
                    continue;
                }

                bool isStem = renderer.name.IndexOf("stem", StringComparison.OrdinalIgnoreCase) >= 0;
                var material = CreateMaterial(
                    isStem ? "SpawnPumpkin Stem Lit" : "SpawnPumpkin Orange Lit",
                    isStem ? new Color(0.12f, 0.22f, 0.045f, 1f) : new Color(0.8f, 0.19f, 0.015f, 1f));
                if (material == null)
                {
                    continue;
                }

                // Every existing slot gets the same material so each submesh is covered; a
                // renderer with no slots still gets one.
                int materialCount = renderer.sharedMaterials.Length;
                if (materialCount < 1)
                {
                    materialCount = 1;
                }

                // The renderer's sharedMaterials property expects an Il2Cpp array, not a managed
                // C# array.
                var rendererMaterials = new Il2CppReferenceArray<Material>(materialCount);
                for (var i = 0; i < materialCount; i++)
                {
                    rendererMaterials[i] = material;
                }

                renderer.sharedMaterials = rendererMaterials;
                renderer.enabled = true;
                // Occlusion culling is turned off for this renderer, and shadows are cast from
                // both faces, matching the double-sided material.
                renderer.allowOcclusionWhenDynamic = false;
                renderer.shadowCastingMode = ShadowCastingMode.TwoSided;
                renderer.receiveShadows = true;
                MelonLogger.Msg("[SpawnPumpkin] Renderer '" + renderer.name + "' uses shader '" + material.shader.name + "'.");
            }
        }

        /// <summary>
        /// Combines the world-space bounds of every renderer under the target, including inactive
        /// ones. Returns false when there are none; bounds is then a zero-size box at the target's
        /// position.
        /// </summary>
        private static bool TryGetBounds(GameObject target, out Bounds bounds)
        {
            bounds = new Bounds(target.transform.position, Vector3.zero);
            bool found = false;

            foreach (var renderer in target.GetComponentsInChildren<Renderer>(true))
            {
                if (renderer == null)
                {
                    continue;
                }

                if (!found)
                {
                    bounds = renderer.bounds;
                    found = true;
                }
                else
                {
                    bounds.Encapsulate(renderer.bounds);
                }
            }

            return found;
        }

        /// <summary>
        /// Prefers the first active entry in Actor.LocalPlayers, then any active actor with IsLocal
        /// set from a scene search, then the first active actor found at all. Returns null when no
        /// active actor exists.
        /// </summary>
        private Actor FindBeast()
        {
            var actors = Actor.LocalPlayers;
            if (actors != null)
            {
                MelonLogger.Msg("[SpawnPumpkin] Local player count: " + actors.Count);
                for (int i = 0; i < actors.Count; i++)
                {
                    var actor = actors[i];
                    if (actor != null && actor.gameObject.activeInHierarchy)
                    {
                        return actor;
                    }
                }
            }

            var allActors = UnityEngine.Object.FindObjectsOfType<Actor>();
            MelonLogger.Msg("[SpawnPumpkin] Active actors found: " + allActors.Length);

            Actor firstActive = null;
            foreach (var actor in allActors)
            {
                if (actor == null || !actor.gameObject.activeInHierarchy)
                {
                    continue;
                }

                if (firstActive == null)
                {
                    firstActive = actor;
                }

                if (actor.IsLocal)
                {
                    return actor;
                }
            }

            if (firstActive != null)
            {
                MelonLogger.Warning("[SpawnPumpkin] No local actor. Using first active actor: " + firstActive.name);
            }

            return firstActive;
        }

        /// <summary>
        /// Tries the actor first and a camera second, each in its own try so an exception in the
        /// actor search still allows the camera fallback. Returns false when both fail, leaving
        /// position at zero.
        /// </summary>
        private bool TryGetSpawnPosition(out Vector3 position)
        {
            position = Vector3.zero;

            try
            {
                var actor = FindBeast();
                if (actor != null)
                {
                    position = actor.transform.position + Vector3.up * SpawnHeight;
                    MelonLogger.Msg("[SpawnPumpkin] Spawning above " + actor.name);
                    return true;
                }
            }
            catch (Exception e)
            {
                MelonLogger.Warning("[SpawnPumpkin] Beast search failed:\n" + e);
            }

            try
            {
                var camera = Camera.main;
                if (camera == null)
                {
                    camera = UnityEngine.Object.FindObjectOfType<Camera>();
                }

                if (camera != null)
                {
                    // The camera fallback places the pumpkin 3 units along the camera's forward
                    // direction.
                    position = camera.transform.position + camera.transform.forward * 3f;
                    MelonLogger.Warning("[SpawnPumpkin] No beast found. Spawning in front of the camera.");
                    return true;
                }
            }
            catch (Exception e)
            {
                MelonLogger.Warning("[SpawnPumpkin] Camera search failed:\n" + e);
            }

            MelonLogger.Warning("[SpawnPumpkin] No beast or camera found. Load into a match first.");
            return false;
        }

        /// <summary>
        /// Makes sure the template is loaded, picks a spawn point, then builds the pumpkin. A root
        /// object holds physics, light and interaction, and a child holds the scaled visuals. Any
        /// exception during the build destroys the partial root and logs the error.
        /// </summary>
        private void SpawnPumpkinObject()
        {
            MelonLogger.Msg("[SpawnPumpkin] N pressed.");

            // Loading is retried on every press, so a bundle added after startup can still be
            // picked up.
            if (!EnsurePumpkinLoaded())
            {
                MelonLogger.Error("[SpawnPumpkin] Cannot spawn: model loading failed. See the loading messages above.");
                return;
            }

            if (!TryGetSpawnPosition(out var spawnPosition))
            {
                return;
            }

            GameObject pumpkin = null;
            try
            {
                MelonLogger.Msg($"[SpawnPumpkin] Spawn position: {spawnPosition}");

                pumpkin = new GameObject("Spawned Pumpkin");
                pumpkin.transform.position = spawnPosition;

                // The clone starts inactive because the template is inactive; its local transform
                // is reset so the root's position alone sets the spawn point.
                var model = UnityEngine.Object.Instantiate(pumpkinTemplate, pumpkin.transform);
                if (model == null)
                {
                    throw new Exception("Pumpkin model instantiation returned null.");
                }

                model.name = "Pumpkin Model";
                model.transform.localPosition = Vector3.zero;
                model.transform.localRotation = Quaternion.identity;
                model.transform.localScale = Vector3.one;
                model.SetActive(true);

                // Lights and colliders from the model are turned off so only the light and sphere
                // collider added below take effect.
                foreach (var light in model.GetComponentsInChildren<Light>(true))
                {
                    light.enabled = false;
                }

                foreach (var collider in model.GetComponentsInChildren<Collider>(true))
                {
                    collider.enabled = false;
                }

                ApplyLitMaterials(model);

                // The root has no renderer of its own, so its bounds come only from the model
                // child.
                if (TryGetBounds(pumpkin, out var bounds))
                {
                    // Scaling by TargetSize over the largest side makes that side 0.8; bounds of 2
                    // by 1.5 by 2 give a scale of 0.4.
                    float largestSide = Mathf.Max(bounds.size.x, Mathf.Max(bounds.size.y, bounds.size.z));
                    MelonLogger.Msg($"[SpawnPumpkin] Original model size: {bounds.size}");

                    // A near-zero size would give a huge scale factor, so the model keeps scale 1
                    // in that case.
                    if (largestSide > 0.0001f)
                    {
                        model.transform.localScale = Vector3.one * (TargetSize / largestSide);
                        // Bounds are measured again after scaling and the model is shifted so
                        // their center sits on the root; a center 0.3 above the root moves the
                        // model down by 0.3, centering it in the sphere collider.
                        if (TryGetBounds(pumpkin, out bounds))
                        {
                            var centerOffset = bounds.center - pumpkin.transform.position;
                            model.transform.position -= centerOffset;
                            MelonLogger.Msg($"[SpawnPumpkin] Final model size: {bounds.size}");
                        }
                    }
                    else
                    {
                        MelonLogger.Warning("[SpawnPumpkin] Model bounds are near zero.");
                    }
                }
                else
                {
                    MelonLogger.Warning("[SpawnPumpkin] No renderers found on the model.");
                    // Without renderers there is nothing to measure, so a fixed scale of 0.2 is
                    // used.
                    model.transform.localScale = Vector3.one * 0.2f;
                }

                // Added components wait for Awake and OnEnable until the root is active, so it
                // stays inactive until the interactable data below is filled in.
                pumpkin.SetActive(false);

                var sphereCollider = pumpkin.AddComponent<SphereCollider>();
                sphereCollider.center = Vector3.zero;
                // A radius of 0.4 is half of TargetSize, so the sphere matches the scaled model's
                // largest side.
                sphereCollider.radius = 0.4f;
                sphereCollider.isTrigger = false;

                var rigidbody = pumpkin.AddComponent<Rigidbody>();
                rigidbody.mass = 2f;
                rigidbody.useGravity = true;
                rigidbody.isKinematic = false;

                var lightObject = new GameObject("Pumpkin Orange Light");
                // The light is a child at the root's center, so it moves with the pumpkin's
                // rigidbody.
                lightObject.transform.SetParent(pumpkin.transform, false);
                lightObject.transform.localPosition = Vector3.zero;

                var pumpkinLight = lightObject.AddComponent<Light>();
                pumpkinLight.type = LightType.Point;
                pumpkinLight.color = new Color(1f, 0.24f, 0.025f);
                pumpkinLight.intensity = 2f;
                pumpkinLight.range = 3f;
                pumpkinLight.shadows = LightShadows.Soft;

                var interactable = pumpkin.AddComponent<InteractableObject>();
                // A one-element array holding only the sphere collider, since the model's own
                // colliders were turned off.
                var colliders = new Il2CppReferenceArray<Collider>(1);
                colliders[0] = sphereCollider;

                // The data points the game's interaction component at the root, its sphere
                // collider, its rigidbody and the collider array built above.
                interactable.interactableObjectData = new InteractableObjectData
                {
                    gameObject = pumpkin,
                    mainCollider = sphereCollider,
                    priorityModifier = InteractableObject.Priority.High,
                    grabModifier = InteractableObject.Grab.Always,
                    damageModifier = InteractableObject.Damage.Always,
                    partOfRagdoll = false,
                    cachedTransform = pumpkin.transform,
                    cachedRigidbody = rigidbody,
                    cachedColliders = colliders,
                    checkVelocity = false,
                    alwaysDrain = false,
                    movingPlatform = false,
                    triggerBudBud = false
                };
                // Given an empty list, so the field is not null.
                interactable.childInteractableObjectData = new Il2CppSystem.Collections.Generic.List<InteractableObjectData>();

                // A reference component on the same root points back to the interactable
                // component.
                pumpkin.AddComponent<InteractableObjectReference>().interactableObject = interactable;

                pumpkin.SetActive(true);
                MelonLogger.Msg("[SpawnPumpkin] Pumpkin created and activated.");
            }
            catch (Exception e)
            {
                // Destroying the root also destroys the model child and any components already
                // added, so no partial pumpkin stays in the scene.
                if (pumpkin != null)
                {
                    UnityEngine.Object.Destroy(pumpkin);
                }

                MelonLogger.Error("[SpawnPumpkin] Failed to spawn pumpkin:\n" + e);
            }
        }
    }
}
