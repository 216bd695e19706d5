// Stand-in for the Facebook SDK's AccessToken: the session of a logged-in user. There is none
// unless a test's own login answer sets one.
namespace Facebook.Unity
{
    public class AccessToken
    {
        public AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }
    }
}
