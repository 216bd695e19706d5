/*
 * Wraps the Android Answers singleton, fetched once through the static getInstance call, and
 * forwards log calls to it by Java method name.
 */
namespace Fabric.Answers.Internal
{
    using UnityEngine;

    internal class AnswersSharedInstanceJavaObject
    {
        private AndroidJavaObject javaObject;

        public AnswersSharedInstanceJavaObject()
        {
            var answersJavaClass = new AndroidJavaClass("com.crashlytics.android.answers.Answers");

            this.javaObject = answersJavaClass.CallStatic<AndroidJavaObject>("getInstance");
        }

        public void Log(string methodName, AnswersEventInstanceJavaObject eventInstance)
        {
            // The event's underlying Java object is passed as the only argument.
            this.javaObject.Call(
                methodName,
                new object[] { eventInstance.javaObject });
        }
    }
}
