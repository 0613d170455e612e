// The host's part, done plainly so the mod can run here: as MelonLoader does at game start, it
// creates the mod named by its assembly's MelonInfo and calls OnInitializeMelon; then it sets up a
// match as the game would, and runs one frame for each line of standard input, with N pressed on a
// line holding "n".
using System;
using System.IO;
using System.Reflection;
using Il2CppFemur;
using MelonLoader;
using MelonLoader.Utils;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;

if (args.Length != 1)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- <game folder>");
    return 1;
}

MelonEnvironment.GameRootDirectory = Path.GetFullPath(args[0]);
var info = Assembly.Load("SpawnPumpkin").GetCustomAttribute<MelonInfoAttribute>();
var mod = (MelonMod)Activator.CreateInstance(info.SystemType);
mod.OnInitializeMelon();

GraphicsSettings.currentRenderPipeline = new RenderPipelineAsset { name = "UniversalRenderPipelineAsset" };
var lit = new Shader("Universal Render Pipeline/Lit", "_BaseColor", "_BaseMap", "_BumpMap", "_EmissionMap", "_Smoothness", "_Metallic", "_Surface", "_AlphaClip", "_Cutoff", "_SrcBlend", "_DstBlend", "_ZWrite", "_Cull");
new Shader("Universal Render Pipeline/Simple Lit", "_BaseColor", "_BaseMap", "_Smoothness", "_Surface", "_Cull");
new Material(lit) { name = "Arena Floor" };
var camera = new GameObject("Main Camera");
camera.AddComponent<Camera>();
camera.transform.position = new Vector3(0f, 4f, -10f);
var beast = new GameObject("Local Beast");
var actor = beast.AddComponent<Actor>();
actor.IsLocal = true;
Actor.LocalPlayers.Add(actor);
beast.transform.position = new Vector3(2f, 0f, 1f);

Keyboard.current = new Keyboard();
string line;
while ((line = Console.ReadLine()) != null)
{
    Keyboard.current.nKey.wasPressedThisFrame = line.Contains('n');
    mod.OnUpdate();
}

return 0;
