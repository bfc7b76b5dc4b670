// Stand-in for the engine's Debug log and Application.logMessageReceived: prints to the console.
using System;

namespace UnityEngine {
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug {
        public static void Log(object message) {
            Write(message, LogType.Log);
        }

        public static void LogWarning(object message) {
            Write(message, LogType.Warning);
        }

        public static void LogError(object message) {
            Write(message, LogType.Error);
        }

        private static void Write(object message, LogType type) {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(text);
            Application.RaiseLog(text, type);
        }
    }
}
