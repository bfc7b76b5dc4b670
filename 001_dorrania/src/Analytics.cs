/*
 * Wraps a native analytics library behind a managed class. The constructor hands the current
 * Android activity to a Java plugin when running on Android, passes GPU details, and then
 * initializes the native side. Each event is sent in a fixed sequence: open a native log, push
 * every dictionary entry as a typed parameter, close the log, then send it as a plain or monetized
 * log. After each native call, the native last-error code is read, written to the SDK log and
 * cleared, so failures are logged rather than thrown. The finalizer shuts the native library down.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Object = System.Object;

namespace dorrania
{
	public class Analytics
	{
		/// <summary>
		/// The native calls run in a fixed sequence: query the interface, set GPU info, initialize,
		/// and finally store what HBI_Initialized reports.
		/// </summary>
		public Analytics(string project, string sku, bool isDebugMode = false, string platformOverride = "")
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				SetAndroidActivityNativePlugin();
			}

			if (platformOverride.Length != 0)
			{
				AnalyticsLogger.LogSdkMessage("SDK will be initialized with the following platform override: " + platformOverride, LogLevel.Basic);
			}
			CppBridge.HBI_QueryInterface();
			CheckError();
			FillGpuInfo();
			CppBridge.HBI_Initialize(project, sku, isDebugMode, platformOverride);
			// CheckError returns true when an error code was pending, so the success message is
			// written only when initialization left no error.
			if (!CheckError())
			{
				AnalyticsLogger.LogSdkMessage("SDK has been initialized properly", LogLevel.Basic);
			}
			_initialized = CppBridge.HBI_Initialized();
		}

		~Analytics ()
		{
			AnalyticsLogger.LogSdkMessage ("SDK is shutting down", LogLevel.Basic);
			CppBridge.HBI_Shutdown ();
		}
		
		public String UserId ()
		{
			string userId = CppBridge.HBI_UserId ();
			CheckError ();
			return userId;
		}

		public String SessionId ()
		{
			string sessionId = CppBridge.HBI_SessionId ();
			CheckError ();
			return sessionId;
		}

		public void LogEvent (Dictionary<String,Object> dic)
		{
			LogEventInternal (dic);
		}

		public void LogMonetizeEvent (Dictionary<String,Object> dic, long cents)  
		{
			LogEventInternal (dic, true, cents);
		}

		// Private
		private void LogEventInternal (Dictionary<String,Object> dic, bool isMonetizeEvent = false, long cents = 0L)
		{
			// Locking the instance keeps the begin, push, end and send calls of one event from
			// interleaving with another event sent through the same instance.
			lock (this) {
				AnalyticsLogger.LogSdkEvent (dic);
				CppBridge.HBI_BeginLog ();
				CheckError ();
				// An unsupported value type throws here; the catch logs its message and skips the
				// remaining entries, but the log is still ended and sent with the parameters
				// already pushed.
				try {
					foreach (var kvPair in dic) {
						if (kvPair.Value is Boolean)
							CppBridge.HBI_PushBoolParam (kvPair.Key, Convert.ToBoolean (kvPair.Value));
						else if (kvPair.Value is Int32)
							CppBridge.HBI_PushIntParam (kvPair.Key, Convert.ToInt32 (kvPair.Value));
						else if (kvPair.Value is double)
							CppBridge.HBI_PushFloatParam (kvPair.Key, Convert.ToDouble (kvPair.Value));
						else if (kvPair.Value is String)
							CppBridge.HBI_PushStringParam (kvPair.Key, Convert.ToString (kvPair.Value));
						else if (kvPair.Value is long)
							CppBridge.HBI_PushLongParam (kvPair.Key, Convert.ToInt64 (kvPair.Value));
						else
							throw new System.InvalidCastException ("Unsupported type. Must be: bool, int, long, double or string");
						CheckError ();
					}
				} catch (Exception e) {
					AnalyticsLogger.LogSdkError (HbiError.None, e.Message);
				}
				CppBridge.HBI_EndLog ();
				CheckError ();
				// For example, LogMonetizeEvent(dic, 499) takes this branch and passes 499 cents
				// to the native send.
				if (isMonetizeEvent) {
					CppBridge.HBI_SendMonetizeLog (cents);
				} else {
					CppBridge.HBI_SendLog ();
				}
				CheckError ();
				AnalyticsLogger.LogSdkMessage ("SDK event sent!", LogLevel.Events);
			}
		}
		
		/// <summary>
		/// Clearing the code after logging it stops the next check from reporting the same error
		/// again.
		/// </summary>
		private bool CheckError ()
		{
			HbiError error = (HbiError)CppBridge.HBI_LastError ();
			if (error != HbiError.None)
			{
				AnalyticsLogger.LogSdkError (error);
				CppBridge.HBI_ClearLastError ();
				return true;
			}
			return false;
		}

		private void FillGpuInfo ()
		{
			string vendor = SystemInfo.graphicsDeviceVendor;
			string renderer = SystemInfo.graphicsDeviceName;
			string version = SystemInfo.graphicsDeviceVersion;
			
			AnalyticsLogger.LogSdkMessage ("GPU info: " + vendor + " " + renderer + " " + version, LogLevel.Basic);
			
			CppBridge.HBI_SetGpuInfo (vendor, renderer, version);
			CheckError ();
		}

		private AndroidJavaObject GetJavaObject ()
		{	
			AnalyticsLogger.LogSdkMessage ("HBI acquiring javaobject", LogLevel.Verbose);
			// The Java object is created on the first call and reused afterwards.
			if (javaObject == null) {
				javaObject = new AndroidJavaObject ("com.dorrania.hbilib.HAInterface");
			}
			return javaObject;
		}
		
		// Android native plugin requires current activity to get android context inside it's functions
		private void SetAndroidActivityNativePlugin ()
		{			
			AndroidJavaObject unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
			GetJavaObject ().CallStatic ("Initialize", activity);
		}

		private bool _initialized = false;
		private AndroidJavaObject javaObject;
	}
}
