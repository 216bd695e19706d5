namespace Facebook.Unity
{
    /// <summary>
    /// Callback for receiving the result of Facebook Android SDK commands.
    /// </summary>
    /// <typeparam name="T"> An <see cref="IResult"/> containing the parsed result of a command.</typeparam>
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
