// Stand-in for MelonLoader, the mod loader that hosts the mod in the game: the mod base class, the
// logger (one console line a message, warnings and errors marked) and the folders it names.
using System;
using System.IO;

namespace MelonLoader
{
    public abstract class MelonMod
    {
        public virtual void OnInitializeMelon()
        {
        }

        public virtual void OnUpdate()
        {
        }
    }

    public static class MelonLogger
    {
        public static void Msg(string text) => Console.WriteLine(text);

        public static void Warning(string text) => Console.WriteLine("[Warning] " + text);

        public static void Error(string text) => Console.WriteLine("[Error] " + text);
    }

    /// <summary>Names the mod class of an assembly; the loader creates that class.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class MelonInfoAttribute : Attribute
    {
        public MelonInfoAttribute(Type type, string name, string version, string author)
        {
            SystemType = type;
        }

        public Type SystemType { get; }
    }
}

namespace MelonLoader.Utils
{
    public static class MelonEnvironment
    {
        /// <summary>The game's folder. The host sets it; by default it is the current directory.</summary>
        public static string GameRootDirectory { get; set; } = Directory.GetCurrentDirectory();

        public static string UserDataDirectory => Path.Combine(GameRootDirectory, "UserData");

        public static string ModsDirectory => Path.Combine(GameRootDirectory, "Mods");
    }
}
