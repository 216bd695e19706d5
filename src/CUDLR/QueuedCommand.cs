namespace CUDLR
{
    /// <summary>
    /// Internal struct for queueing commands sent from another thread.
    /// </summary>
    internal struct QueuedCommand
  	{
    		/// <summary>
   		/// The command.
    		/// </summary>
    		public CommandAttribute command;

    		/// <summary>
    		/// The arguments.
    		/// </summary>
    		public string[] args;
  	}
}
