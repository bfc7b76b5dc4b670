/*
 * Exercises the dorrania Analytics wrapper over its native library by building Analytics objects
 * and checking two outputs: the messages raised on Application.logMessageReceived, gathered in
 * logs, and the events found one JSON object per line in the temp file named by the
 * HBI_EVENTS_PATH environment variable. That variable, the log event and Application.platform are
 * shared by the whole process, so tests run one at a time. Each test's constructor first runs
 * pending finalizers, then points the variable at its own file and subscribes. Dispose undoes the
 * subscription and the platform and deletes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.Json;
using dorrania;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dorrania.Tests {
    // The native library keeps one instance per process, so every test starts after the
    // analytics objects of the tests before it have been finalized.
    public class AnalyticsTests : IDisposable {
        private readonly List<string> logs = new List<string>();
        /// <summary>
        /// GetTempFileName creates the file empty, so SentEvents gives an empty list when nothing
        /// was sent.
        /// </summary>
        private readonly string eventsPath = Path.GetTempFileName();

        /// <summary>
        /// The variable is set through libc so the native side sees it; on Unix, .NET's
        /// Environment.SetEnvironmentVariable only changes the managed copy.
        /// </summary>
        [DllImport("libc.so.6")]
        private static extern int setenv(string name, string value, int overwrite);

        public AnalyticsTests() {
            CollectFinalizedAnalytics();
            setenv("HBI_EVENTS_PATH", eventsPath, 1);
            // Subscribing after the collection keeps shutdown messages from earlier tests'
            // instances out of this test's logs.
            Application.logMessageReceived += OnLog;
        }

        public void Dispose() {
            Application.logMessageReceived -= OnLog;
            // Undoes the switch to Android made by the Android test, so later tests take the other
            // path.
            Application.platform = RuntimePlatform.LinuxPlayer;
            File.Delete(eventsPath);
        }

        /// <summary>
        /// This can be called on the finalizer thread, which is why adds are locked.
        /// </summary>
        private void OnLog(string condition, string stackTrace, LogType type) {
            lock (logs) {
                logs.Add(condition);
            }
        }

        private static void CollectFinalizedAnalytics() {
            GC.Collect();
            // Returns only once the finalizers of the objects found unreachable have run.
            GC.WaitForPendingFinalizers();
        }

        private List<JsonElement> SentEvents() {
            return File.ReadAllLines(eventsPath).Select(l => JsonDocument.Parse(l).RootElement).ToList();
        }

        [Fact]
        public void StartInitializesAndLogsThePlatformOverride() {
            new Analytics("demo", "demo.sku", false, "ios");

            Assert.Contains("[HBI SDK] [MESSAGE] SDK will be initialized with the following platform override: ios", logs);
            Assert.Contains("[HBI SDK] [MESSAGE] GPU info: " + SystemInfo.graphicsDeviceVendor + " " + SystemInfo.graphicsDeviceName + " " + SystemInfo.graphicsDeviceVersion, logs);
            Assert.Equal("[HBI SDK] [MESSAGE] SDK has been initialized properly", logs.Last());
        }

        [Fact]
        public void StartOnAndroidHandsTheActivityToJavaBeforeTheNativeLibrary() {
            Application.platform = RuntimePlatform.Android;

            new Analytics("demo", "demo.sku");

            int javaInitialize = logs.FindIndex(l => l.Contains("HAInterface.Initialize(com.unity3d.player.UnityPlayer.currentActivity)"));
            int gpuInfo = logs.FindIndex(l => l.Contains("GPU info"));
            // The range 0 to gpuInfo - 1 checks both that the Java call was logged and that it
            // came before the GPU line: indices 2 and 5 pass, while a missing GPU line gives the
            // range 0 to -2, which no index passes.
            Assert.InRange(javaInitialize, 0, gpuInfo - 1);
            Assert.Contains("[HBI SDK] [MESSAGE] SDK has been initialized properly", logs);
        }

        [Fact]
        public void UserIdStaysAndSessionIdChangesWithEachStart() {
            var first = new Analytics("demo", "demo.sku");
            string userId = first.UserId();
            string sessionId = first.SessionId();

            var second = new Analytics("demo", "demo.sku");

            Assert.False(string.IsNullOrEmpty(userId));
            Assert.False(string.IsNullOrEmpty(sessionId));
            Assert.Equal(userId, second.UserId());
            Assert.NotEqual(sessionId, second.SessionId());
            // Keeps first reachable to here, so its finalizer cannot shut the shared native
            // instance down while second is in use.
            GC.KeepAlive(first);
        }

        [Fact]
        public void LogEventSendsEverySupportedParamWithItsValue() {
            var analytics = new Analytics("demo", "demo.sku");

            // One value per supported type. 12345678901 is above int's 2147483647, so it must
            // travel as a long. The quotes in the string check escaping in the JSON line.
            analytics.LogEvent(new Dictionary<string, object> {
                { "flag", true }, { "count", 7 }, { "big", 12345678901L }, { "ratio", 0.25 }, { "name", "stone \"one\"" }
            });

            var sent = Assert.Single(SentEvents());
            var parameters = sent.GetProperty("params");
            Assert.True(parameters.GetProperty("flag").GetBoolean());
            Assert.Equal(7, parameters.GetProperty("count").GetInt32());
            Assert.Equal(12345678901L, parameters.GetProperty("big").GetInt64());
            Assert.Equal(0.25, parameters.GetProperty("ratio").GetDouble());
            Assert.Equal("stone \"one\"", parameters.GetProperty("name").GetString());
            Assert.Equal(analytics.UserId(), sent.GetProperty("user").GetString());
            Assert.Equal(analytics.SessionId(), sent.GetProperty("session").GetString());
        }

        [Fact]
        public void UnsupportedParamLogsAnErrorAndSendsTheParamsBeforeIt() {
            var analytics = new Analytics("demo", "demo.sku");

            // The float is unsupported. "after" being absent shows that sending stops at the first
            // bad param, which relies on the dictionary enumerating its entries in the order they
            // were added.
            analytics.LogEvent(new Dictionary<string, object> { { "count", 1 }, { "speed", 1.5f }, { "after", "x" } });

            Assert.Contains("[HBI SDK] [ERROR] Unsupported type. Must be: bool, int, long, double or string", logs);
            var parameters = Assert.Single(SentEvents()).GetProperty("params");
            Assert.Equal(1, parameters.GetProperty("count").GetInt32());
            Assert.False(parameters.TryGetProperty("after", out _));
        }

        [Fact]
        public void EmptyEventIsReportedAndNotSent() {
            var analytics = new Analytics("demo", "demo.sku");

            analytics.LogEvent(new Dictionary<string, object>());

            Assert.Contains("[HBI SDK] [ERROR] Logging params are empty!", logs);
            Assert.Empty(SentEvents());
        }

        [Fact]
        public void MonetizeEventCarriesTheCents() {
            var analytics = new Analytics("demo", "demo.sku");

            analytics.LogMonetizeEvent(new Dictionary<string, object> { { "item", "coins" } }, 499);

            var sent = Assert.Single(SentEvents());
            Assert.Equal(499, sent.GetProperty("cents").GetInt64());
            Assert.Equal("coins", sent.GetProperty("params").GetProperty("item").GetString());
        }

        /// <summary>
        /// Kept out of line so the new Analytics is referenced only in this frame and is
        /// unreachable once it returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void StartAndForget() {
            new Analytics("demo", "demo.sku");
        }

        [Fact]
        public void FinalizedAnalyticsShutsTheNativeInstanceDown() {
            StartAndForget();
            CollectFinalizedAnalytics();

            Assert.Contains("[HBI SDK] [MESSAGE] SDK is shutting down", logs);
            CppBridge.HBI_BeginLog();
            // After finalization a native call leaves an error code; it is cleared so the next
            // test doesn't start with it.
            Assert.Equal(1, CppBridge.HBI_LastError());
            CppBridge.HBI_ClearLastError();
        }

        [Fact]
        public void NativeCallBeforeInitializeIsReported() {
            var analytics = new Analytics("demo", "demo.sku");
            // The native instance is shut down behind the live wrapper, so the query and UserId
            // run against an uninitialized library.
            CppBridge.HBI_Shutdown();
            CppBridge.HBI_QueryInterface();

            Assert.Null(analytics.UserId());

            Assert.Equal("[HBI SDK] [ERROR] Analytics has not been initialized!", logs.Last());
        }
    }
}
