/// <summary>
/// 界面上的特效
/// </summary>
public class UIEffect : BaseEffect
{
}
