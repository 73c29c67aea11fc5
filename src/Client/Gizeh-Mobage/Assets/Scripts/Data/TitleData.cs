/// <summary>
/// 一个称号 (PlayerTitle 表的序号) 和它佩戴的槽位
/// </summary>
public class TitleData
{
    public int mIndex;
    public int mSlot;   //佩戴的槽位, 0 为没有佩戴
}
