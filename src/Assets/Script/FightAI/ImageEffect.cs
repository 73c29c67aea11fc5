/// <summary>
/// 图片特效
/// </summary>
public class ImageEffect : BaseEffect
{
}
