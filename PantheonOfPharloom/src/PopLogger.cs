/*
 * Static logging front that forwards messages to the BepInEx log source assigned in the plugin's
 * Awake; every call does nothing until that source is set.
 */
using BepInEx.Logging;

namespace PantheonOfPharloom
{
    public static class PopLogger
    {
        public static ManualLogSource Logger;

        public static void Log(object message)
        {
            Logger?.LogInfo(message);
        }

        public static void LogWarning(object message)
        {
            Logger?.LogWarning(message);
        }

        public static void LogError(object message)
        {
            Logger?.LogError(message);
        }
    }
}
