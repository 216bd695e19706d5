namespace Facebook.Unity
{
    /// <summary>
    /// Callback for receiving the result of initializing the API.
    /// </summary>
    public delegate void InitDelegate();
}
