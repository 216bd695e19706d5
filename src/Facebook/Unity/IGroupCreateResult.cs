namespace Facebook.Unity
{
    /// <summary>
    /// Group create results.
    /// </summary>
    public interface IGroupCreateResult : IResult
    {
        /// <summary>
        /// Gets group id.
        /// </summary>
        string GroupId { get; }
    }
}
