// Stand-in for the Unity engine's shaders, materials and render pipeline setting. Nothing is drawn:
// the host makes the shaders with their property names, and a material stores what it is given.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Shader : Object
    {
        private readonly HashSet<string> properties;

        /// <summary>
        /// Unity's Shader has no public constructor; here the host builds one with the property
        /// names that HasProperty reports.
        /// </summary>
        public Shader(string name, params string[] propertyNames)
        {
            this.name = name;
            properties = new HashSet<string>(propertyNames);
        }

        public bool isSupported = true;

        /// <summary>A live shader that the host made, by name.</summary>
        public static Shader Find(string name) => Resources.FindObjectsOfTypeAll<Shader>().FirstOrDefault(shader => shader.name == name);

        internal bool HasProperty(string name) => properties.Contains(name);
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> values;
        private readonly HashSet<string> disabledKeywords;
        private readonly Dictionary<string, string> tags;

        public Material(Shader shader)
        {
            this.shader = shader;
            values = new Dictionary<string, object>();
            disabledKeywords = new HashSet<string>();
            tags = new Dictionary<string, string>();
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            values = new Dictionary<string, object>(source.values);
            disabledKeywords = new HashSet<string>(source.disabledKeywords);
            tags = new Dictionary<string, string>(source.tags);
        }

        public Shader shader { get; }

        public int renderQueue { get; set; }

        public bool HasProperty(string name) => shader.HasProperty(name);

        public void SetFloat(string name, float value) => values[name] = value;

        public void SetColor(string name, Color value) => values[name] = value;

        /// <summary>
        /// Throws for a name never set, whereas Unity's GetColor does not throw.
        /// </summary>
        public Color GetColor(string name) => (Color)values[name];

        public void SetTexture(string name, Texture value) => values[name] = value;

        public void DisableKeyword(string keyword) => disabledKeywords.Add(keyword);

        public void SetOverrideTag(string tag, string value) => tags[tag] = value;
    }
}

namespace UnityEngine.Rendering
{
    public class RenderPipelineAsset : Object
    {
    }

    public static class GraphicsSettings
    {
        /// <summary>The host sets it; null is the built-in pipeline.</summary>
        public static RenderPipelineAsset currentRenderPipeline { get; set; }
    }

    public enum ShadowCastingMode
    {
        /// <summary>
        /// On is 0 here, so a new Renderer's shadowCastingMode starts as On; in Unity, Off is 0.
        /// </summary>
        On,
        TwoSided
    }
}
