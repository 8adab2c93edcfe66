// Stands in for UnityEngine.Debug (and ILogger/LogType): every log call prints to standard output.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        private static readonly object Lock = new object();

        private static void Write(string kind, object message)
        {
            lock (Lock)
            {
                // Each call prints one "[kind] message" line to standard output with no stack
                // trace, unlike Unity, which sends it to the console and log file with a stack
                // trace.
                Console.Out.WriteLine("[" + kind + "] " + (message == null ? "Null" : message.ToString()));
                Console.Out.Flush();
            }
        }

        /// <summary>
        /// Always true in this stub; Unity gives false in non-development player builds.
        /// </summary>
        public static bool isDebugBuild => true;

        public static void Log(object message) => Write("Log", message);
        public static void Log(object message, Object context) => Write("Log", message);
        public static void LogFormat(string format, params object[] args) => Write("Log", string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Write("Log", string.Format(format, args));

        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogWarning(object message, Object context) => Write("Warning", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning", string.Format(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => Write("Warning", string.Format(format, args));

        public static void LogError(object message) => Write("Error", message);
        public static void LogError(object message, Object context) => Write("Error", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error", string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write("Error", string.Format(format, args));

        public static void LogException(Exception exception) => Write("Exception", exception);
        public static void LogException(Exception exception, Object context) => Write("Exception", exception);

        public static void LogAssertion(object message) => Write("Assert", message);

        public static void Assert(bool condition)
        {
            if (!condition) Write("Assert", "Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) Write("Assert", message);
        }
    }
}
