namespace Facebook.Unity.Mobile
{
    /// <summary>
    /// Extention of <see cref="Facebook.Unity.IFacebookCallbackHandler"/> for platform specific callbacks.
    /// </summary>
    internal interface IMobileFacebookCallbackHandler : IFacebookCallbackHandler
    {
        /// <summary>
        /// The native side reports a raw string message here, unlike the typed FacebookDelegate
        /// callbacks.
        /// </summary>
        void OnAppInviteComplete(string message);

        void OnFetchDeferredAppLinkComplete(string message);
    }
}
