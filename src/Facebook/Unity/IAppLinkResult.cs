namespace Facebook.Unity
{
    using System.Collections.Generic;

    /// <summary>
    /// Result for android sdk AppLink requests.
    /// </summary>
    public interface IAppLinkResult : IResult
    {
        /// <summary>
        /// Gets the url for the AppLink. Usually this will be the current Activity's intent URL.
        /// </summary>
        string Url { get; }

        /// <summary>
        /// Gets the target URL for the applink.
        /// </summary>
        string TargetUrl { get; }

        /// <summary>
        /// Gets the ref.
        /// </summary>
        string Ref { get; }

        /// <summary>
        /// Gets any extra data sent in the applink.
        /// </summary>
        IDictionary<string, object> Extras { get; }
    }
}
