// Stand-in for the game's own types that the mod uses: its actors (the beasts) and the
// interactable objects that beasts can grab. Only the members the mod sets or reads.
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using UnityEngine;

namespace Il2CppFemur
{
    public class Actor : Component
    {
        /// <summary>The players on this machine; the host adds them.</summary>
        public static readonly Il2CppSystem.Collections.Generic.List<Actor> LocalPlayers = new Il2CppSystem.Collections.Generic.List<Actor>();

        public bool IsLocal;
    }
}

namespace Il2Cpp
{
    public class InteractableObject : Component
    {
        public enum Priority
        {
            High
        }

        public enum Grab
        {
            Always
        }

        public enum Damage
        {
            Always
        }

        public InteractableObjectData interactableObjectData;
        public Il2CppSystem.Collections.Generic.List<InteractableObjectData> childInteractableObjectData;
    }

    public class InteractableObjectData
    {
        public GameObject gameObject;
        public Collider mainCollider;
        public InteractableObject.Priority priorityModifier;
        public InteractableObject.Grab grabModifier;
        public InteractableObject.Damage damageModifier;
        public bool partOfRagdoll;
        public Transform cachedTransform;
        public Rigidbody cachedRigidbody;
        public Il2CppReferenceArray<Collider> cachedColliders;
        public bool checkVelocity;
        public bool alwaysDrain;
        public bool movingPlatform;
        public bool triggerBudBud;
    }

    public class InteractableObjectReference : Component
    {
        public InteractableObject interactableObject;
    }
}
