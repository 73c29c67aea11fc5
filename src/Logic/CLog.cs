/*
 * Sends log text to the Unity console, using error or warning output for those levels and plain
 * Log for every other level; subclasses can override Log.
 */
namespace Logic
{
    /// <summary>
    /// 客户端的日志: 写到 Unity 的日志
    /// </summary>
    public class CLog
    {
        public virtual void Log(LOG_LEVEL level, string info)
        {
            switch (level)
            {
                case LOG_LEVEL.ERROR:
                    UnityEngine.Debug.LogError(info);
                    break;
                case LOG_LEVEL.WARN:
                    UnityEngine.Debug.LogWarning(info);
                    break;
                default:
                    UnityEngine.Debug.Log(info);
                    break;
            }
        }
    }
}
