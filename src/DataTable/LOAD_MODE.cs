/// <summary>
/// 资源的读取方式
/// </summary>
public enum LOAD_MODE
{
    /// <summary>
    /// There are no explicit values: RESOURCE is 0 and ANIS is 3, so new modes must keep this
    /// order.
    /// </summary>
    RESOURCE,       // 资源 (Resources 下的对象)
    BYTES_RES,      // Resources 下的二进制数据
    BYTES_TRY_RES,  // 先试更新目录, 再读 Resources 下的二进制数据
    ANIS,           // 文本文件
}
