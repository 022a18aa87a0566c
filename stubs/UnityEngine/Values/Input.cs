// Stand-in for UnityEngine.Input and UnityEngine.KeyCode (Unity engine): no device here, so no key, button or mouse input is ever reported.
namespace UnityEngine
{
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool anyKeyDown => false;
        public static Vector3 mousePosition => Vector3.zero;
    }

    public enum KeyCode
    {
        Return = 13, Escape = 27, Space = 32,
        C = 99, E = 101, F, G, H, I, L = 108, P = 112, Q, U = 117, Z = 122,
        RightArrow = 275, LeftArrow
    }
}
