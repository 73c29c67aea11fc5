/// <summary>
/// 按概率播放的音效: 声音表序号 和 概率(百分比)
/// </summary>
public class SoundRate
{
    public int mSoundCfgIndex;
    public int mSoundRate;

    public SoundRate(int soundCfgIndex, int soundRate)
    {
        mSoundCfgIndex = soundCfgIndex;
        mSoundRate = soundRate;
    }
}
