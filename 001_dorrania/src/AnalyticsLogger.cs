/*
 * Static logger that prefixes each line with an SDK tag and a kind tag. Messages and event details
 * print only when the current level is at least the call's target level, while errors are always
 * written.
 */
using UnityEngine;
using System.Collections.Generic;

namespace dorrania
{
	internal static class AnalyticsLogger
	{
		/// <summary>
		/// LogSdkError indexes this table directly, so each error it receives needs an entry; None
		/// maps to an empty string so a custom message stands alone.
		/// </summary>
		private static readonly Dictionary<HbiError, string> ReadableErrorCodes = new Dictionary<HbiError, string>
		{
			{ HbiError.None, "" },
			{ HbiError.NullInstance, "Analytics instance not created!" },
			{ HbiError.Uninitialized, "Analytics has not been initialized!" },
			{ HbiError.ParamsEmpty, "Logging params are empty!" },
			{ HbiError.Busy, "Internal error (busy)" },
			{ HbiError.NoLoggingActive, "Internal error (noLoggingActive)" }
		};
		
		public static LogLevel LoggingLevel
		{
			get { return _logLevel; }
		}

		public static void LogSdkMessage(string message, LogLevel targetLogLevel = LogLevel.Verbose)
		{
			// With the level at Basic, Errors and Basic messages print while Events and Verbose
			// messages are dropped.
			if(LoggingLevel >= targetLogLevel)
				Debug.Log(_hbiTag + _msgTag + message);
		}

		public static void LogSdkError(HbiError error, string msg = "")
		{
			Debug.LogError(_hbiTag + _errTag + ReadableErrorCodes [error] + msg); 
		}

		public static void LogSdkEvent(Dictionary<string, object> dic)
		{
			string logTag = _hbiTag + _evTag;

			if (LoggingLevel >= LogLevel.Events)
				Debug.Log(logTag + "Sending event");

			if (LoggingLevel >= LogLevel.Verbose)
			{			
				foreach (KeyValuePair<string, object> pair in dic)
				{
					Debug.Log(logTag + "Key: " + pair.Key + ", Value: " + pair.Value);
				}
			}
		}

		private static readonly string _hbiTag = "[HBI SDK] ";
		private static readonly string _errTag = "[ERROR] ";
		private static readonly string _evTag = "[EVENT] ";
		private static readonly string _msgTag = "[MESSAGE] ";
		private static LogLevel _logLevel = LogLevel.Basic;
	}
}
