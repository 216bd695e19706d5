// Stand-in for the Facebook SDK's IFacebookCallbackHandler, the receiver of the native side's
// messages. The stand-in answers each call itself, so no message arrives and it declares none.
namespace Facebook.Unity
{
    public interface IFacebookCallbackHandler
    {
    }
}
