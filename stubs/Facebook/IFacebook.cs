// Stand-in for the Facebook SDK's IFacebook: what FB hands each call on to.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IFacebook
    {
        bool LoggedIn { get; }

        bool Initialized { get; }

        void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity);

        void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback);

        void LogOut();

        void API(string query, HttpMethod method, IDictionary<string, string> formData, FacebookDelegate<IGraphResult> callback);

        void ActivateApp();

        void GetAppLink(FacebookDelegate<IAppLinkResult> callback);
    }
}
