// Stand-in for the Facebook SDK's platform implementation (what FB.Init loads): it initialises at
// once, is logged out, reaches no Graph API, and answers a login cancelled unless a test's own
// call to AnswerNextLogin gives the session that the next login ends with.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public class FacebookStandIn : IFacebook
    {
        static AccessToken _nextLogin;

        /// <summary>
        /// Test hook: the next login succeeds with this session instead of being cancelled.
        /// </summary>
        public static void AnswerNextLogin(AccessToken token)
        {
            _nextLogin = token;
        }

        public bool LoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public bool Initialized { get; private set; }

        public void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            Initialized = true;
            Debug.Log("Facebook stand-in: initialised, logged in = " + LoggedIn);
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            AccessToken token = _nextLogin;
            _nextLogin = null;

            var answer = new Dictionary<string, object>();
            if (token == null)
            {
                Debug.Log("Facebook stand-in: login cancelled (no one to sign in)");
                answer["cancelled"] = true;
            }
            else
            {
                Debug.Log("Facebook stand-in: logged in as " + token.UserId);
                AccessToken.CurrentAccessToken = token;
                answer["user_id"] = token.UserId;
                answer["access_token"] = token.TokenString;
                answer["granted_permissions"] = permissions == null ? string.Empty : string.Join(",", permissions);
            }

            if (callback != null)
            {
                callback(new LoginResult(answer, null, token == null, token));
            }
        }

        public void LogOut()
        {
            Debug.Log("Facebook stand-in: logged out");
            AccessToken.CurrentAccessToken = null;
        }

        public void API(string query, HttpMethod method, IDictionary<string, string> formData, FacebookDelegate<IGraphResult> callback)
        {
            Debug.Log("Facebook stand-in: Graph API " + method + " " + query + " not sent");
            if (callback != null)
            {
                callback(new GraphResult(new Dictionary<string, object>(), "The Graph API can't be reached from the Facebook stand-in."));
            }
        }

        public void ActivateApp()
        {
            Debug.Log("Facebook stand-in: app activation not sent");
        }

        public void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            if (callback != null)
            {
                callback(new AppLinkResult(new Dictionary<string, object>()));
            }
        }
    }
}
