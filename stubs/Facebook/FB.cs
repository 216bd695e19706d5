// Stand-in for the Facebook SDK's FB entry point (Facebook.Unity.FB): a sign-in service that
// can't be had here. It initialises at once and is logged out; a login answers cancelled unless a
// test's own call sets the answer (FacebookStandIn.AnswerNextLogin).
using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>
    /// Hands each call to one shared IFacebook, which Init creates as a FacebookStandIn at once
    /// instead of loading the platform's SDK; until then every call except Init and the two flags
    /// throws.
    /// </summary>
    public static class FB
    {
        static IFacebook _facebook;

        internal static IFacebook FacebookImpl
        {
            get
            {
                if (_facebook == null)
                {
                    throw new System.NullReferenceException("Facebook object is not yet loaded.  Did you call FB.Init()?");
                }
                return _facebook;
            }
        }

        public static bool IsInitialized
        {
            get { return _facebook != null && _facebook.Initialized; }
        }

        public static bool IsLoggedIn
        {
            get { return _facebook != null && _facebook.LoggedIn; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            if (_facebook == null)
            {
                _facebook = new FacebookStandIn();
            }
            _facebook.Init(onInitComplete, onHideUnity);
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            FacebookImpl.LogInWithReadPermissions(permissions, callback);
        }

        public static void LogOut()
        {
            FacebookImpl.LogOut();
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            FacebookImpl.API(query, method, formData, callback);
        }

        public static void ActivateApp()
        {
            FacebookImpl.ActivateApp();
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            FacebookImpl.GetAppLink(callback);
        }
    }
}
