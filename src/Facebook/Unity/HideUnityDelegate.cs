namespace Facebook.Unity
{
    /// <summary>
    /// Callback when the visibility of the Facebook in-app browser changes.
    /// </summary>
    public delegate void HideUnityDelegate(bool isUnityShown);
}
