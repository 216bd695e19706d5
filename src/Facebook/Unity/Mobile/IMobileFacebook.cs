namespace Facebook.Unity.Mobile
{
    using System;

    /// <summary>
    /// Provides a common interface to the FB android and ios SDK.
    /// </summary>
    internal interface IMobileFacebook : IFacebook
    {
        /// <summary>
        /// Gets or sets the share dialog mode to use for sharing calls.
        /// </summary>
        ShareDialogMode ShareDialogMode { get; set; }

        /// <summary>
        /// The result arrives through callback, not as a return value. Since FacebookDelegate
        /// requires IResult, check Error and Cancelled on the IAppInviteResult before using it.
        /// </summary>
        void AppInvite(
            Uri appLinkUrl,
            Uri previewImageUrl,
            FacebookDelegate<IAppInviteResult> callback);

        /// <summary>
        /// Used to get information about a deferred deep link.
        /// </summary>
        /// <param name='callback'>
        /// A function that will be called when the call finishes.
        /// </param>
        void FetchDeferredAppLink(FacebookDelegate<IAppLinkResult> callback);
    }
}
