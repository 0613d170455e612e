// Stand-in for the Unity engine's scene objects, as the mod calls them. It is not Unity: every live
// Object sits in one in-memory registry, nothing is drawn or simulated, and rotation is kept but not
// applied.
using System.Collections.Generic;
using System.Linq;
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, Object has no == override, so a destroyed object still compares unequal to
    /// null.
    /// </summary>
    public class Object
    {
        private static readonly List<Object> live = new List<Object>();
        private string objectName = "";

        public Object()
        {
            live.Add(this);
        }

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        public HideFlags hideFlags { get; set; }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        /// <summary>Deep-copies a GameObject with its components and children, under the parent if given.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Only a GameObject can be copied here; any other T throws InvalidCastException,
            // whereas Unity's Instantiate also clones a component or an asset.
            var copy = ((GameObject)(Object)original).Copy(parent);
            copy.name = original.name + "(Clone)";
            return (T)(Object)copy;
        }

        /// <summary>Takes the object out at once; a GameObject goes with its components and children.</summary>
        public static void Destroy(Object target)
        {
            if (target is GameObject gameObject)
            {
                foreach (var child in gameObject.transform.children.ToArray())
                {
                    Destroy(child.gameObject);
                }

                gameObject.transform.SetParent(null, false);
                live.RemoveAll(o => o is Component component && component.gameObject == gameObject);
            }

            // Unity defers Destroy to the end of the frame; here the object leaves the registry
            // before this call returns.
            live.Remove(target);
        }

        /// <summary>The stand-in loads no scenes, so every object already outlives them.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        /// <summary>Components of T on active GameObjects.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            live.OfType<T>().Where(o => o is Component component && component.gameObject.activeInHierarchy).ToArray();

        /// <summary>
        /// Finds only components, so with T = GameObject it gives null, whereas Unity returns an
        /// active GameObject.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        internal static T[] AllOfType<T>() => live.OfType<T>().ToArray();

        internal Object CopyRegistered()
        {
            // MemberwiseClone copies fields shallowly, so a copied component's reference fields,
            // such as sharedMaterials, still point at the original's objects; Unity's Instantiate
            // remaps references inside the cloned hierarchy.
            var copy = (Object)MemberwiseClone();
            live.Add(copy);
            return copy;
        }
    }

    public static class Resources
    {
        /// <summary>Every live Object of T, inactive ones and assets too.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.AllOfType<T>();
    }

    public static class Application
    {
        /// <summary>
        /// A fixed string, not a Unity version number.
        /// </summary>
        public static string unityVersion => "stand-in";
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        private bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }

            found.AddRange(components.OfType<T>());
            foreach (var child in transform.children)
            {
                child.gameObject.Collect(found, includeInactive);
            }
        }

        internal GameObject Copy(Transform parent)
        {
            var copy = new GameObject(name) { activeSelf = activeSelf, hideFlags = hideFlags };
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            copy.transform.SetParent(parent, false);
            foreach (var component in components.Where(c => !(c is Transform)))
            {
                var componentCopy = (Component)component.CopyRegistered();
                componentCopy.gameObject = copy;
                copy.components.Add(componentCopy);
            }

            foreach (var child in transform.children)
            {
                child.gameObject.Copy(copy.transform);
            }

            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        /// <summary>Rotation is not applied, so forward is always +Z.</summary>
        public Vector3 forward => new Vector3(0f, 0f, 1f);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition);
            set
            {
                if (parent == null)
                {
                    localPosition = value;
                    return;
                }

                var offset = value - parent.position;
                var scale = parent.lossyScale;
                localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
            }
        }

        /// <summary>With worldPositionStays the world position is kept; scale and rotation are not.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public bool allowOcclusionWhenDynamic;
        public bool receiveShadows;
        public ShadowCastingMode shadowCastingMode;

        /// <summary>The mesh's bounds in its own space.</summary>
        public Bounds localBounds;

        public Il2CppReferenceArray<Material> sharedMaterials = new Il2CppReferenceArray<Material>(0);

        /// <summary>The local bounds through the transform's world position and scale.</summary>
        public Bounds bounds => new Bounds(transform.position + Vector3.Scale(transform.lossyScale, localBounds.center), Vector3.Scale(transform.lossyScale, localBounds.size));
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Light : Component
    {
        public bool enabled = true;
        public LightType type;
        public Color color;
        public float intensity;
        public float range;
        public LightShadows shadows;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius;
    }

    public class Rigidbody : Component
    {
        public float mass;
        public bool useGravity;
        public bool isKinematic;
    }

    /// <summary>
    /// Camera.main here ignores tags, whereas Unity's returns the first enabled camera tagged
    /// MainCamera.
    /// </summary>
    public class Camera : Component
    {
        public bool enabled = true;

        /// <summary>The first enabled camera on an active GameObject.</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(camera => camera.enabled);
    }
}
