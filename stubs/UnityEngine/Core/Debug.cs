// Stand-in for the Unity engine (UnityEngine.Debug, UnityEngine.LogType): log lines go to the console and are
// raised through Application.logMessageReceived.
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
        private static readonly object s_Lock = new object();

        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// The context object is ignored here, whereas Unity uses it to point at that object from
        /// the log entry in the Editor console.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }

        public static void LogException(Exception exception)
        {
            Emit(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.ToString());
        }

        public static void LogException(Exception exception, Object context) { LogException(exception); }

        // Nothing is drawn by the stand-in.
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            bool withStack = type == LogType.Error || type == LogType.Assert;
            Emit(type, text, withStack ? Environment.StackTrace : string.Empty);
        }

        private static void Emit(LogType type, string condition, string stackTrace)
        {
            lock (s_Lock)
            {
                if (type == LogType.Log) Console.WriteLine(condition);
                else Console.WriteLine("[" + type + "] " + condition + (type == LogType.Exception ? Environment.NewLine + stackTrace : string.Empty));
            }
            Application.RaiseLogMessage(condition, stackTrace, type);
        }
    }
}
