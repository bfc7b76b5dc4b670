// Stand-in for the engine's Application, RuntimePlatform and SystemInfo: the host sets the platform,
// the device strings are fixed.
namespace UnityEngine {
    public enum RuntimePlatform { LinuxPlayer, Android }

    public static class Application {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        /// <summary>Where saves and caches go; the host may point it elsewhere.</summary>
        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "StackEyes");

        internal static void RaiseLog(string condition, LogType type) {
            logMessageReceived?.Invoke(condition, string.Empty, type);
        }
    }

    public static class SystemInfo {
        public static string graphicsDeviceVendor => "Stand-in Vendor";
        public static string graphicsDeviceName => "Stand-in Renderer";
        public static string graphicsDeviceVersion => "Stand-in 1.0";
    }
}
