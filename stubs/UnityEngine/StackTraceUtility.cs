// Stand-in for UnityEngine.StackTraceUtility: the calling thread's stack as text.
namespace UnityEngine
{
    public static class StackTraceUtility
    {
        public static string ExtractStackTrace()
        {
            return new System.Diagnostics.StackTrace(1, true).ToString();
        }
    }
}
