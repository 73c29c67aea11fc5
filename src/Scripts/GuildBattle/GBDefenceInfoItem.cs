/// <summary>
/// 行会战中塔的一个防守位的信息
/// </summary>
public class GBDefenceInfoItem
{
}
