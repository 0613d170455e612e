// Stand-in for the Unity Input System's keyboard: the host sets, each frame, whether N was pressed.
namespace UnityEngine.InputSystem
{
    public class Keyboard
    {
        public static Keyboard current { get; set; }

        public KeyControl nKey { get; } = new KeyControl();
    }

    public class KeyControl
    {
        public bool wasPressedThisFrame { get; set; }
    }
}
