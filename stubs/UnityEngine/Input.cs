// Stands in for UnityEngine.Input: plain device state; a key the host presses is down for the next frame.
namespace UnityEngine
{
    public static class Input
    {
        public static bool multiTouchEnabled;
        public static Vector3 mousePosition;

        static KeyCode msPressedKey;
        static int msPressedFrame = -1;

        public static bool GetKeyDown(KeyCode key)
        {
            return key == msPressedKey && Time.frameCount == msPressedFrame;
        }

        public static void PressKey(KeyCode key)
        {
            msPressedKey = key;
            msPressedFrame = Time.frameCount + 1;
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }
}
