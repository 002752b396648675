// Stand-in for UnityEngine.Debug (Unity engine): log messages go to the console (warnings and errors to stderr).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message, null);
        public static void Log(object message, Object context) => Write(LogType.Log, message, context);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, context);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, context);
        public static void LogException(Exception exception) => LogException(exception, null);

        public static void LogException(Exception exception, Object context) => Console.Error.WriteLine("Exception: " + exception);

        /// <summary>
        /// Every overload drops the context object, which Unity uses to highlight that object when
        /// the console entry is selected.
        /// </summary>
        private static void Write(LogType type, object message, Object context)
        {
            string text = message == null ? "Null" : message.ToString();
            switch (type)
            {
                case LogType.Log:
                    Console.Out.WriteLine(text);
                    break;
                case LogType.Warning:
                    Console.Error.WriteLine("Warning: " + text);
                    break;
                default:
                    Console.Error.WriteLine("Error: " + text);
                    break;
            }
        }
    }
}
