namespace Facebook.Unity
{
    /// <summary>
    /// Enum for determining which mode to use for the Share dialog.
    /// </summary>
    public enum ShareDialogMode
    {
        /// <summary>
        /// Will determine mode according to availability.
        /// </summary>
        AUTOMATIC,

        /// <summary>
        /// Use native dialog mode.
        /// </summary>
        NATIVE,

        /// <summary>
        /// Use web dialog mode.
        /// </summary>
        WEB,

        /// <summary>
        /// Use native feed dialog mode.
        /// </summary>
        FEED
    }
}
