namespace Facebook.Unity
{
    /// <summary>
    /// Interface for internal results.
    /// </summary>
    internal interface IInternalResult : IResult
    {
        /// <summary>
        /// Gets the callback id.
        /// </summary>
        string CallbackId { get; }
    }
}
