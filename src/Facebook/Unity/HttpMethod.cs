namespace Facebook.Unity
{
    /// <summary>
    /// Enum type for defining which http method to use when making a request.
    /// </summary>
    public enum HttpMethod
    {
        /// <summary>
        /// GET http method
        /// </summary>
        GET,

        /// <summary>
        /// POST http method
        /// </summary>
        POST,

        /// <summary>
        /// DELETE http method
        /// </summary>
        DELETE
    }
}
