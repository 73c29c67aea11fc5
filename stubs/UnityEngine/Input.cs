// Stands in for UnityEngine.Input: plain device state with nothing pressed.
namespace UnityEngine
{
    public static class Input
    {
        public static bool multiTouchEnabled;
        public static Vector3 mousePosition;

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }
}
