using System.Linq;
using Il2Cpp;
using Il2CppFemur;
using UnityEngine;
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

            var template = Assert.Single(Match.Named("SpawnPumpkin Template"));
            Assert.False(template.activeInHierarchy);
            Assert.Equal(new[] { "Body", "Stem" }, template.GetComponentsInChildren<Renderer>(true).Select(r => r.name));
        }

        [Fact]
        public void PressingNDropsAGrabbablePumpkinAboveTheLocalBeast()
        {
            var pumpkin = Match.SpawnFrom(Match.SampleBundle);

            Assert.True(pumpkin.activeInHierarchy);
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
            Assert.Equal(0.8f, Mathf.Max(size.x, Mathf.Max(size.y, size.z)), 4);
        }
    }
}
