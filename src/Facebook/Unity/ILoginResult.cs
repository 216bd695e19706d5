namespace Facebook.Unity
{
    /// <summary>
    /// Returned from login results.
    /// </summary>
    public interface ILoginResult : IResult
    {
        /// <summary>
        /// Gets the access token, initialized from the resultDictionary.
        /// </summary>
        AccessToken AccessToken { get; }
    }
}
