// Stand-in for Unity's UnityEngine.Debug (the engine is not on this machine): messages go to the
// console and to Application.logMessageReceived, as in a player build.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception,
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Application.Write(LogType.Log, message, null);
        }

        /// <summary>
        /// This stub drops the context object. Unity passes it to the log handler along with the
        /// message.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogWarning(object message)
        {
            Application.Write(LogType.Warning, message, null);
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            Application.Write(LogType.Error, message, null);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogException(Exception exception)
        {
            Application.Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }
    }
}
