// Stand-in for CUDLR's Server, the in-game debug console: a working replacement. Added as a
// component it listens over HTTP on 127.0.0.1 at Port, finds every [CUDLR.Command] method of the
// game, and for a line typed to /console/run?command=... runs the command whose name the line
// starts with, handing it the rest of the words. Commands run on the main thread through the queue
// of QueuedCommand (src/CUDLR) unless they say otherwise; the answer is what they logged.
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace CUDLR
{
	public class Server : MonoBehaviour
	{
		public static int Port = 55055;

		public static bool Enabled { get; private set; }

		static Server _running;

		// Lines logged by the command that runs on this thread; null while none runs.
		[ThreadStatic]
		static StringBuilder _capture;

		HttpListener _listener;
		List<CommandAttribute> _commands;
		readonly Queue<KeyValuePair<QueuedCommand, TaskCompletionSource<string>>> _mainThreadQueue = new Queue<KeyValuePair<QueuedCommand, TaskCompletionSource<string>>>();

		void Awake()
		{
			if (Enabled)
			{
				Destroy(this);
				return;
			}

			_commands = FindCommands();
			try
			{
				_listener = new HttpListener();
				_listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", Port));
				_listener.Start();
			}
			catch (Exception e)
			{
				Debug.LogWarning(string.Format("CUDLR: can't listen on port {0}: {1}", Port, e.Message));
				_listener = null;
				Destroy(this);
				return;
			}

			_running = this;
			Enabled = true;
			// The game's logger writes to Unity's log only in development builds and raises its
			// own event otherwise, so the console listens to both to hear each message once.
			Application.logMessageReceived += OnLogMessage;
			ZENLANIX.Debug._handleLogCallback += OnLogMessage;
			new Thread(Listen) { IsBackground = true, Name = "CUDLR" }.Start();
		}

		void OnDestroy()
		{
			if (_running != this)
			{
				return;
			}
			_running = null;
			Enabled = false;
			Application.logMessageReceived -= OnLogMessage;
			ZENLANIX.Debug._handleLogCallback -= OnLogMessage;
			_listener.Close();
			lock (_mainThreadQueue)
			{
				while (_mainThreadQueue.Count > 0)
				{
					_mainThreadQueue.Dequeue().Value.TrySetResult("CUDLR: console stopped");
				}
			}
		}

		void Update()
		{
			while (true)
			{
				KeyValuePair<QueuedCommand, TaskCompletionSource<string>> next;
				lock (_mainThreadQueue)
				{
					if (_mainThreadQueue.Count == 0)
					{
						return;
					}
					next = _mainThreadQueue.Dequeue();
				}
				next.Value.TrySetResult(Run(next.Key));
			}
		}

		static List<CommandAttribute> FindCommands()
		{
			var commands = new List<CommandAttribute>();
			foreach (Type type in typeof(Server).Assembly.GetTypes())
			{
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var command = method.GetCustomAttribute<CommandAttribute>();
					if (command == null)
					{
						continue;
					}
					ParameterInfo[] parameters = method.GetParameters();
					if (parameters.Length == 0)
					{
						var simple = (CommandAttribute.CallbackSimple)Delegate.CreateDelegate(typeof(CommandAttribute.CallbackSimple), method);
						command.m_callback = args => simple();
					}
					else if (parameters.Length == 1 && parameters[0].ParameterType == typeof(string[]))
					{
						command.m_callback = (CommandAttribute.Callback)Delegate.CreateDelegate(typeof(CommandAttribute.Callback), method);
					}
					else
					{
						Debug.LogWarning("CUDLR: command '" + command.m_command + "' has a signature the console can't call: " + type.Name + "." + method.Name);
						continue;
					}
					commands.Add(command);
				}
			}
			return commands;
		}

		void Listen()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = _listener.GetContext();
				}
				catch (Exception)
				{
					return; // closed
				}
				ThreadPool.QueueUserWorkItem(_ => Answer(context));
			}
		}

		void Answer(HttpListenerContext context)
		{
			int status = 200;
			string answer;
			if (context.Request.Url.AbsolutePath != "/console/run")
			{
				status = 404;
				answer = "CUDLR: no such page; type commands at /console/run?command=...";
			}
			else
			{
				answer = RunLine(context.Request.QueryString["command"] ?? string.Empty);
			}

			byte[] body = Encoding.UTF8.GetBytes(answer);
			try
			{
				context.Response.StatusCode = status;
				context.Response.ContentType = "text/plain; charset=utf-8";
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
			catch (Exception)
			{
				// the client went away
			}
		}

		/// <summary>
		/// Picks the command with the most words that the typed line starts with; the words after
		/// them are the command's arguments.
		/// </summary>
		string RunLine(string line)
		{
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			CommandAttribute best = null;
			int bestLength = 0;
			foreach (CommandAttribute command in _commands)
			{
				string[] name = command.m_command.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (name.Length <= bestLength || name.Length > words.Length)
				{
					continue;
				}
				bool match = true;
				for (int i = 0; i < name.Length && match; i++)
				{
					match = string.Equals(name[i], words[i], StringComparison.OrdinalIgnoreCase);
				}
				if (match)
				{
					best = command;
					bestLength = name.Length;
				}
			}

			if (best == null)
			{
				var list = new StringBuilder("CUDLR: unknown command '" + line + "'. Commands:\n");
				foreach (CommandAttribute command in _commands)
				{
					if (command.m_display)
					{
						list.Append(command.m_command).Append(" - ").Append(command.m_help).Append('\n');
					}
				}
				return list.ToString();
			}

			var queued = new QueuedCommand { command = best, args = new string[words.Length - bestLength] };
			Array.Copy(words, bestLength, queued.args, 0, queued.args.Length);
			if (!best.m_runOnMainThread)
			{
				return Run(queued);
			}

			var reply = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
			lock (_mainThreadQueue)
			{
				if (_running != this)
				{
					return "CUDLR: console stopped";
				}
				_mainThreadQueue.Enqueue(new KeyValuePair<QueuedCommand, TaskCompletionSource<string>>(queued, reply));
			}
			return reply.Task.Result;
		}

		static string Run(QueuedCommand queued)
		{
			_capture = new StringBuilder();
			try
			{
				queued.command.m_callback(queued.args);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			string answer = _capture.ToString();
			_capture = null;
			return answer;
		}

		static void OnLogMessage(string condition, string stackTrace, LogType type)
		{
			if (_capture != null)
			{
				_capture.Append(condition).Append('\n');
			}
		}
	}
}
