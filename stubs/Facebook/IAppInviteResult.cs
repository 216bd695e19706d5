// Stand-in for the Facebook SDK's IAppInviteResult: the result of an app invite (a share).
namespace Facebook.Unity
{
    public interface IAppInviteResult : IResult
    {
    }
}
