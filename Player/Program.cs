// The start: does the host's part of booting the game in the engine stand-in, and no more. It
// starts the stand-in game server on this machine, builds the first scene (Scenes), prints the
// game's log and runs the host loop until the game quits or the time given with --seconds is up,
// when the player leaves the game and quits it.
// With --age, the player at the device gives that age when a first start asks for it.
using System;
using System.Globalization;
using UnityEngine;

namespace GamePlayer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			float seconds = float.PositiveInfinity;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--seconds" && i + 1 < args.Length)
				{
					seconds = float.Parse(args[++i], CultureInfo.InvariantCulture);
				}
				else if (args[i] == "--age" && i + 1 < args.Length)
				{
					Scenes.AgeGateAnswer = args[++i];
				}
			}

			bool quit = false;
			int exceptions = 0;
			Host.Reset();
			// The engine stand-in prints what reaches Unity's log; the game's own logger, in a
			// release build, hands its lines to its callback instead.
			Application.logMessageReceived += (message, stackTrace, type) =>
			{
				if (type == LogType.Exception)
				{
					exceptions++;
				}
				if (message == "Application.Quit")
				{
					quit = true;
				}
			};
			ZENLANIX.Debug._handleLogCallback += (message, stackTrace, type) =>
			{
				if (type == LogType.Exception)
				{
					exceptions++;
				}
				Console.WriteLine(type == LogType.Log ? message : type + ": " + message + (string.IsNullOrEmpty(stackTrace) ? "" : "\n" + stackTrace));
			};

			using (GameServer.Server server = Scenes.StartServer())
			{
				Scenes.Boot();
				if (!Scenes.Run(() => quit, seconds))
				{
					// The time is up: the player leaves the game and quits it, as on the device.
					Host.Pause(true);
					Host.Quit();
				}
			}
			Console.WriteLine("Player: stopped after " + Time.unscaledTime.ToString("N1") + " s, " + exceptions + " exception(s) in the log");
			return exceptions == 0 ? 0 : 1;
		}
	}
}
