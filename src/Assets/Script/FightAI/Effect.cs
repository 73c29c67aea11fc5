/// <summary>
/// 普通的模型特效
/// </summary>
public class Effect : BaseEffect
{
}
