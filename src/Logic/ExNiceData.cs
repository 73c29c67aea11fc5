/// <summary>
/// 界面之间传递参数用的 NiceData
/// </summary>
public class ExNiceData : NiceData
{
}
