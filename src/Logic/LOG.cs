/*
 * Static shortcuts that send one message to EventCenter.Log at the general, warning or error
 * level, without adding any prefix or formatting.
 */
namespace Logic
{
    /// <summary>
    /// 事件系统的日志
    /// </summary>
    public class LOG
    {
        static public void log(string info)
        {
            EventCenter.Log(LOG_LEVEL.GENERAL, info);
        }

        static public void logWarn(string info)
        {
            EventCenter.Log(LOG_LEVEL.WARN, info);
        }

        static public void logError(string info)
        {
            EventCenter.Log(LOG_LEVEL.ERROR, info);
        }
    }
}
