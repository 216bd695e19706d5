// Stand-in for the Facebook SDK's result classes: each answer of the stand-in is a dictionary,
// its raw text is that dictionary as JSON.
using System.Collections.Generic;

namespace Facebook.Unity
{
    internal class ResultBase : IResult
    {
        internal ResultBase(IDictionary<string, object> resultDictionary, string error, bool cancelled)
        {
            ResultDictionary = resultDictionary;
            RawResult = resultDictionary.Count == 0 ? string.Empty : System.Text.Json.JsonSerializer.Serialize(resultDictionary);
            Error = error;
            Cancelled = cancelled;
        }

        public string Error { get; private set; }

        public IDictionary<string, object> ResultDictionary { get; private set; }

        public string RawResult { get; private set; }

        public bool Cancelled { get; private set; }
    }

    internal class LoginResult : ResultBase, ILoginResult
    {
        internal LoginResult(IDictionary<string, object> resultDictionary, string error, bool cancelled, AccessToken accessToken)
            : base(resultDictionary, error, cancelled)
        {
            AccessToken = accessToken;
        }

        public AccessToken AccessToken { get; private set; }
    }

    /// <summary>
    /// The stand-in reaches no Graph API, so a graph answer holds no list and no picture.
    /// </summary>
    internal class GraphResult : ResultBase, IGraphResult
    {
        internal GraphResult(IDictionary<string, object> resultDictionary, string error)
            : base(resultDictionary, error, false)
        {
        }

        public IList<object> ResultList
        {
            get { return null; }
        }

        public UnityEngine.Texture2D Texture
        {
            get { return null; }
        }
    }

    /// <summary>
    /// The game is never opened through a link here, so an app link answer holds no link.
    /// </summary>
    internal class AppLinkResult : ResultBase, IAppLinkResult
    {
        internal AppLinkResult(IDictionary<string, object> resultDictionary)
            : base(resultDictionary, null, false)
        {
        }

        public string Url
        {
            get { return null; }
        }

        public string TargetUrl
        {
            get { return null; }
        }

        public string Ref
        {
            get { return null; }
        }

        public IDictionary<string, object> Extras
        {
            get { return null; }
        }
    }
}
