// Stand-in for the Facebook SDK's platform implementation (what FB.Init loads): it initialises at
// once, is logged out, and answers a login cancelled unless a test's own call to AnswerNextLogin
// gives the session that the next login ends with. The Graph API is not reached: for the
// logged-in user it answers /me (the login's user id and first name) and /me/permissions (those
// the login granted) from that answer, in the Graph's JSON; any other query answers an error.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public class FacebookStandIn : IFacebook
    {
        static AccessToken _nextLogin;
        static string _nextFirstName;
        static string _firstName;
        static List<string> _granted = new List<string>();

        /// <summary>
        /// Test hook: the next login succeeds with this session (and the user's first name)
        /// instead of being cancelled.
        /// </summary>
        public static void AnswerNextLogin(AccessToken token, string firstName = "Player")
        {
            _nextLogin = token;
            _nextFirstName = firstName;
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
                _firstName = _nextFirstName;
                _granted = permissions == null ? new List<string>() : new List<string>(permissions);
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
            AccessToken user = AccessToken.CurrentAccessToken;
            var answer = new Dictionary<string, object>();
            if (user != null && method == HttpMethod.GET && query == "/me")
            {
                answer["id"] = user.UserId;
                answer["first_name"] = _firstName;
            }
            else if (user != null && method == HttpMethod.GET && query == "/me/permissions")
            {
                answer["data"] = _granted.ConvertAll(p => (object)new Dictionary<string, object> { { "permission", p }, { "status", "granted" } });
            }
            else
            {
                Debug.Log("Facebook stand-in: Graph API " + method + " " + query + " not sent");
                if (callback != null)
                {
                    callback(new GraphResult(answer, "The Graph API can't be reached from the Facebook stand-in."));
                }
                return;
            }
            Debug.Log("Facebook stand-in: Graph API " + method + " " + query + " answered for " + user.UserId);
            if (callback != null)
            {
                callback(new GraphResult(answer, null));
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
