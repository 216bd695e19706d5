// Stand-in for Fabric Answers' AnswersEventInstanceJavaObject: an analytics event held on the
// Java side of the device, which can't be had here, so it holds no Java object.
using UnityEngine;

namespace Fabric.Answers.Internal
{
    internal class AnswersEventInstanceJavaObject
    {
        public AndroidJavaObject javaObject;
    }
}
