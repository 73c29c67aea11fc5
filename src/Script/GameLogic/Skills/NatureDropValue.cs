/// <summary>
/// 自然下落 (抛物线最高点之后的下落)
/// </summary>
public class NatureDropValue : DropValue
{
}
