// Stands in for Unity's audio: sources, clips and the microphone keep plain state and play nothing.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; }

        public bool GetData(float[] data, int offsetSamples)
        {
            // Fills nothing; Unity's GetData copies the clip's samples into data.
            return false;
        }
    }

    public static class Microphone
    {
        public static bool IsRecording(string deviceName)
        {
            return false;
        }

        public static int GetPosition(string deviceName)
        {
            return 0;
        }

        public static void End(string deviceName)
        {
        }
    }
}
