namespace Facebook.Unity
{
    /// <summary>
    /// Results from android sdk share request.
    /// </summary>
    public interface IShareResult : IResult
    {
        /// <summary>
        /// Gets the post id.
        /// </summary>
        string PostId { get; }
    }
}
