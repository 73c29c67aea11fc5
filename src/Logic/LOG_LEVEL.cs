/// <summary>
/// 日志级别
/// </summary>
public enum LOG_LEVEL
{
    GENERAL,
    WARN,
    ERROR,
}
