/// <summary>
/// 固定的定义
/// </summary>
public class StaticDefine
{
    /// <summary>
    /// 字符串的数字ID (FNV-1a 散列, 非负)
    /// </summary>
    public static int StringID(string text)
    {
        uint hash = 2166136261;
        foreach (char c in text)
        {
            hash = (hash ^ c) * 16777619;
        }
        return (int)(hash & 0x7FFFFFFF);
    }
}
