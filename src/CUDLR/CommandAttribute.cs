using System;

namespace CUDLR
{
	/// <summary>
	/// Custom attribute used to identify methods to appear as commands in the console
	/// <para>Apply this attribute to any method that you want to have available in the console's command list</para>
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class CommandAttribute : Attribute
	{
		/// <summary>
		/// Name typed in the console to run the method.
		/// </summary>
		public string m_command;
		public string m_help;
		/// <summary>
		/// Defaults to true, so commands run on the Unity main thread unless told otherwise.
		/// </summary>
		public bool m_runOnMainThread;
		/// <summary>
		/// Whether the console lists the command among those it offers.
		/// </summary>
		public bool m_display;
		public Callback m_callback;
		/// <summary>
		/// Command handler signature: receives the arguments typed after the command name.
		/// </summary>
		public delegate void Callback(string[] args);
		/// <summary>
		/// Handler signature for commands that take no arguments.
		/// </summary>
		public delegate void CallbackSimple();


		/// <summary>
		/// Initializes a new instance of the <see cref="CUDLR.CommandAttribute"/> class.
		/// </summary>
		/// <param name="cmd">The command name</param>
		/// <param name="help">Help text for a method</param>
		/// <param name="runOnMainThread">If set to <c>true</c> the method will be run on the Unity main thread before the message is received, allowing access to main thread specific operations.</param>
		/// <param name="display">If set to <c>true</c> the console lists the command with its help text.</param>
		public CommandAttribute(string cmd, string help, bool runOnMainThread=true, bool display=false)
		{
			m_command = cmd;
			m_help = help;
			m_runOnMainThread = runOnMainThread;
			m_display = display;
		}
	}
}
