/// <summary>
/// 音效特效 (配置 SOUND, 没有模型)
/// </summary>
public class SoundEffect : BaseEffect
{
}
