/// <summary>
/// 对象的攻击阶段状态
/// </summary>
public class AttackState
{
}
