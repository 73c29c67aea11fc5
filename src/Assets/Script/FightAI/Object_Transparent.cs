/// <summary>
/// 对象透明的效果
/// </summary>
public class Object_Transparent : Logic.CEvent
{
}
