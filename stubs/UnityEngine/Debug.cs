// Stand-in for UnityEngine.Debug: logs go to stderr.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {

        /// <summary>
        /// context is ignored; Unity uses it to point the editor at the object.
        /// </summary>
        static void Write(LogType type, object message, Object context = null)
        {
            var text = message?.ToString() ?? "Null";
            var prefix = type == LogType.Log ? "" : type + ": ";
            Console.Error.WriteLine(prefix + text);
            Application.RaiseLog(text, "", type);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception e) => Write(LogType.Exception, e);
    }

}
