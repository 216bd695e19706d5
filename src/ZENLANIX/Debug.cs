using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ZENLANIX
{
	/// <summary>
	/// The game's logger. Messages go to UnityEngine.Debug, and each line is also appended to
	/// this session's log file under persistentDataPath, so that the next start can send the log of
	/// a session that crashed (GetLastLog). FC.Debug hands every call on to this class.
	/// </summary>
	public static class Debug
	{
		/// <summary>
		/// Only development builds write to Unity's log (and so to Application.logMessageReceived);
		/// in a release build each message is raised here instead, so listeners such as ConsoleLog
		/// see every message exactly once either way.
		/// </summary>
		public static event Action<string, string, LogType> _handleLogCallback;

		const string LOG_FILENAME = "log.txt";
		const string LAST_LOG_FILENAME = "log_last.txt";

		static StreamWriter _logWriter;
		static bool _logFileFailed;
		static readonly object _lock = new object();

		public static void Log(object message)
		{
			Write(message, LogType.Log, null);
		}

		public static void Log(object message, Object context)
		{
			Write(message, LogType.Log, context);
		}

		public static void LogWarning(object message)
		{
			Write(message, LogType.Warning, null);
		}

		public static void LogWarning(object message, Object context)
		{
			Write(message, LogType.Warning, context);
		}

		public static void LogError(object message)
		{
			Write(message, LogType.Error, null);
		}

		public static void LogError(object message, Object context)
		{
			Write(message, LogType.Error, context);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Write(string.Format(format, args), LogType.Log, null);
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			Write(string.Format(format, args), LogType.Warning, null);
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			Write(string.Format(format, args), LogType.Error, null);
		}

		public static void LogException(Exception exception)
		{
			AppendToFile(LogType.Exception, exception.ToString());
			if (UnityEngine.Debug.isDebugBuild)
			{
				UnityEngine.Debug.LogException(exception);
			}
			else if (_handleLogCallback != null)
			{
				_handleLogCallback(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
			}
		}

		/// <summary>
		/// The log written by the previous run of the game, or null when there is none.
		/// </summary>
		public static string GetLastLog()
		{
			OpenLogFile();
			string path = GetPath(LAST_LOG_FILENAME);
			try
			{
				return File.Exists(path) ? File.ReadAllText(path) : null;
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogWarning("Debug.GetLastLog: " + e.Message);
				return null;
			}
		}

		/// <summary>
		/// Logs the previous run's log, line by line.
		/// </summary>
		public static void DumpLastLog()
		{
			string lastLog = GetLastLog();
			if (lastLog == null)
			{
				Log("DumpLastLog: no log from the last session");
				return;
			}
			foreach (string line in lastLog.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
			{
				Log(line);
			}
		}

		static void Write(object message, LogType type, Object context)
		{
			string text = message == null ? "Null" : message.ToString();
			AppendToFile(type, text);

			if (!UnityEngine.Debug.isDebugBuild)
			{
				if (_handleLogCallback != null)
				{
					_handleLogCallback(text, string.Empty, type);
				}
				return;
			}

			switch (type)
			{
				case LogType.Warning:
					UnityEngine.Debug.LogWarning(text, context);
					break;
				case LogType.Error:
					UnityEngine.Debug.LogError(text, context);
					break;
				default:
					UnityEngine.Debug.Log(text, context);
					break;
			}
		}

		static string GetPath(string filename)
		{
			return Path.Combine(Application.persistentDataPath, filename);
		}

		/// <summary>
		/// On the first message of a run, the previous run's log file becomes the last log and a new
		/// one is started. A log file that can't be written is given up for the run.
		/// </summary>
		static void OpenLogFile()
		{
			lock (_lock)
			{
				if (_logWriter != null || _logFileFailed)
				{
					return;
				}
				try
				{
					Directory.CreateDirectory(Application.persistentDataPath);
					string path = GetPath(LOG_FILENAME);
					string lastPath = GetPath(LAST_LOG_FILENAME);
					if (File.Exists(path))
					{
						File.Copy(path, lastPath, true);
					}
					_logWriter = new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite));
					_logWriter.AutoFlush = true;
				}
				catch (Exception e)
				{
					_logFileFailed = true;
					UnityEngine.Debug.LogWarning("Debug: can't write the log file: " + e.Message);
				}
			}
		}

		static void AppendToFile(LogType type, string text)
		{
			OpenLogFile();
			lock (_lock)
			{
				if (_logWriter == null)
				{
					return;
				}
				try
				{
					_logWriter.WriteLine(type == LogType.Log ? text : type + ": " + text);
				}
				catch (Exception)
				{
					_logWriter = null;
					_logFileFailed = true;
				}
			}
		}
	}
}
