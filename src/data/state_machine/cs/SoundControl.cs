/*
 * Records a volume for each sound index while that sound plays. An index that was never set, or
 * has been removed, reads as 0.
 */
using System.Collections.Generic;

/// <summary>
/// 同一个技能部件音效正在播放的音量 重复的音效按它减弱
/// </summary>
public class SoundControl
{
    static Dictionary<int, float> msPlayingVolume = new Dictionary<int, float>();

    static public float GetVolume(int soundIndex)
    {
        float volume;
        return msPlayingVolume.TryGetValue(soundIndex, out volume) ? volume : 0.0f;
    }

    static public void Update(int soundIndex, float volume)
    {
        msPlayingVolume[soundIndex] = volume;
    }

    static public void RemoveAt(int soundIndex)
    {
        msPlayingVolume.Remove(soundIndex);
    }
}
