/// <summary>
/// 吞噬的 Buffer
/// </summary>
public class DevourBuffer : GameBuffer
{
}
