namespace Facebook.Unity
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Result interface for graph requests.
    /// </summary>
    public interface IGraphResult : IResult
    {
        /// <summary>
        /// Gets the result list, if the key 'data' is defined by the response.
        /// </summary>
        IList<object> ResultList { get; }

        /// <summary>
        /// Gets a texture, if the request was for picture.
        /// </summary>
        UnityEngine.Texture2D Texture { get; }
    }
}
