namespace Facebook.Unity.Mobile.Android
{
    /// <summary>
    /// To be used for mocking the AndroidJavaClass.
    /// </summary>
    internal interface IAndroidJavaClass
    {
        /// <summary>
        /// The generic overload takes no arguments, so value-returning calls through it can't pass
        /// parameters.
        /// </summary>
        T CallStatic<T>(
            string methodName);

        void CallStatic(
            string methodName,
            params object[] args);
    }
}
