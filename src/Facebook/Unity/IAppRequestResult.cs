namespace Facebook.Unity
{
    using System.Collections.Generic;

    /// <summary>
    /// Results from android sdk app request.
    /// </summary>
    public interface IAppRequestResult : IResult
    {
        /// <summary>
        /// Gets request ID
        /// </summary>
        string RequestID { get; }

        /// <summary>
        /// Gets the to array.
        /// </summary>
        IEnumerable<string> To { get; }
    }
}
