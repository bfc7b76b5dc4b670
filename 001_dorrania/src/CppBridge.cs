/*
 * Declares the entry points of the native library hbi-wrapper-native through P/Invoke, together
 * with the error codes it reports. Calls return no error status; callers read HBI_LastError
 * afterwards and reset it with HBI_ClearLastError. Event logging follows HBI_BeginLog, the push
 * calls and HBI_EndLog, then one send call.
 */
using System.Runtime.InteropServices;


namespace dorrania
{
	/// <summary>
	/// Values follow declaration order from 0, so the integer from HBI_LastError maps as None 0,
	/// NullInstance 1, Uninitialized 2, Busy 3, NoLoggingActive 4, ParamsEmpty 5.
	/// </summary>
	internal enum HbiError
	{
		None = 0,
		NullInstance,
		Uninitialized,
		Busy,
		NoLoggingActive,
		ParamsEmpty
	};

	internal class CppBridge
	{
		[DllImport("hbi-wrapper-native")]
		public static extern void HBI_QueryInterface();
		[DllImport("hbi-wrapper-native")]
		public static extern void HBI_Initialize(string project, string sku, bool isDevMode, string platformOverride);
		[DllImport("hbi-wrapper-native")]
		public static extern void HBI_SetGpuInfo(string vendor, string renderer, string version);
		/// <summary>
		/// The returned native pointer is marshaled as a narrow ANSI string into a managed string.
		/// </summary>
		[DllImport("hbi-wrapper-native")]
		[return: MarshalAs(UnmanagedType.LPStr)]
		public static extern string HBI_UserId();
		[DllImport("hbi-wrapper-native")]
		[return: MarshalAs(UnmanagedType.LPStr)]
		public static extern string HBI_SessionId();
		[DllImport("hbi-wrapper-native")]
		public static extern bool HBI_Initialized();
		[DllImport("hbi-wrapper-native")]
		public static extern int HBI_LastError();
		[DllImport("hbi-wrapper-native")]
		public static extern void HBI_BeginLog();
		[DllImport("hbi-wrapper-native")]
		public static extern void HBI_PushBoolParam(string key, bool val);
		[DllImport("hbi-wrapper-native")]
		public static extern void HBI_PushIntParam(string key, int val);
		[DllImport("hbi-wrapper-native")]
		public static extern void HBI_PushLongParam(string key, long val);
		/// <summary>
		/// Receives the double values taken from event dictionaries.
		/// </summary>
		[DllImport("hbi-wrapper-native")]
		public static extern void HBI_PushFloatParam(string key, double val);
		[DllImport("hbi-wrapper-native")]
		public static extern void HBI_PushStringParam(string key, string val);
		[DllImport("hbi-wrapper-native")]
		public static extern void HBI_EndLog();
		[DllImport("hbi-wrapper-native")]
		public static extern void HBI_SendLog();
		[DllImport("hbi-wrapper-native")]
		public static extern void HBI_SendMonetizeLog(long cents);
		[DllImport("hbi-wrapper-native")]
		public static extern void HBI_Shutdown();
		[DllImport("hbi-wrapper-native")]
		public static extern void HBI_ClearLastError();
	}
}
