/*
 * Gives code in namespace FC a Debug class that takes precedence over UnityEngine.Debug there, so
 * a plain Debug.Log written in FC lands here. It keeps no state and changes no argument: each
 * method passes what it got, context objects and format arguments included, to ZENLANIX.Debug.
 * What gets printed, and what GetLastLog and DumpLastLog report, is decided there.
 */
using System;
using Object = UnityEngine.Object;

namespace FC
{
	/// <summary>
	/// The game's logger under its FC name: every call is handed on to ZENLANIX.Debug.
	/// </summary>
	public static class Debug
	{
		public static void Log(object message)
		{
			ZENLANIX.Debug.Log(message);
		}

		public static void Log(object message, Object context)
		{
			ZENLANIX.Debug.Log(message, context);
		}

		public static void LogWarning(object message)
		{
			ZENLANIX.Debug.LogWarning(message);
		}

		public static void LogError(object message)
		{
			ZENLANIX.Debug.LogError(message);
		}

		public static void LogError(object message, Object context)
		{
			ZENLANIX.Debug.LogError(message, context);
		}

		public static void LogFormat(string format, params object[] args)
		{
			ZENLANIX.Debug.LogFormat(format, args);
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			ZENLANIX.Debug.LogWarningFormat(format, args);
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			ZENLANIX.Debug.LogErrorFormat(format, args);
		}

		public static void LogException(Exception exception)
		{
			ZENLANIX.Debug.LogException(exception);
		}

		public static string GetLastLog()
		{
			return ZENLANIX.Debug.GetLastLog();
		}

		public static void DumpLastLog()
		{
			ZENLANIX.Debug.DumpLastLog();
		}
	}
}
