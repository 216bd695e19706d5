namespace Facebook.Unity
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Defines the type of data that commands need to return to clients.
    /// </summary>
    public interface IResult
    {
        /// <summary>
        /// Gets the error, if any, that was returned from the native SDK.
        /// </summary>
        string Error { get; }

        /// <summary>
        /// Gets the result parsed as a json string from the C++ layer.
        /// </summary>
        IDictionary<string, object> ResultDictionary { get; }

        /// <summary>
        /// Gets the raw result string that was returned from the native SDK.
        /// </summary>
        string RawResult { get; }

        /// <summary>
        /// Gets a value indicating whether the requested action was completed or cancelled.
        /// </summary>
        bool Cancelled { get; }
    }
}
