/// <summary>
/// 移动的文字特效
/// </summary>
public class Effect_MoveText : BaseEffect
{
}
