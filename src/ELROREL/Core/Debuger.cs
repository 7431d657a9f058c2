/*
 * Forwards log and warning messages to Unity's console, but only while the static EnableLog switch
 * is true; clearing it silences both.
 */
namespace ELROREL.Core
{
    /// <summary>
    /// 日志输出
    /// </summary>
    public static class Debuger
    {
        public static bool EnableLog = true;

        public static void Log(object message)
        {
            if (EnableLog)
                UnityEngine.Debug.Log(message);
        }

        public static void LogWarning(object message)
        {
            if (EnableLog)
                UnityEngine.Debug.LogWarning(message);
        }
    }
}
