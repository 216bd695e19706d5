/*
 * Samples free device memory and this process's memory use once a second on a Java thread, through
 * Android's ActivityManager, and exposes the latest values as byte counts. init starts the thread
 * once. Free and Used read fields that the thread writes, so both read zero until the first
 * sample.
 */
using UnityEngine;
using System.Threading;

public static class FCMemoryDebug
{
    static uint s_free = 0;
    static uint s_used = 0;
    static AndroidJavaObject s_thread;

    public static void init()
    {
        if (s_thread == null)
        {
            // AndroidJavaRunnable runs updater on the new Java thread, so its endless loop does
            // not block Unity's main thread.
            s_thread = new AndroidJavaObject("java.lang.Thread", new AndroidJavaRunnable(updater));
            s_thread.Call("start");
        }
    }

    public static void updater()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject context = activity.Call<AndroidJavaObject>("getApplicationContext");
        AndroidJavaObject am = context.Call<AndroidJavaObject>("getSystemService", context.GetStatic<string>("ACTIVITY_SERVICE"));
        int pid = 0;

        using (AndroidJavaObject processinfo = new AndroidJavaObject("android.app.ActivityManager$RunningAppProcessInfo"))
        {
            // Only the pid is taken from this call; it selects the process for
            // getProcessMemoryInfo below.
            am.CallStatic("getMyMemoryState", processinfo);
            pid = processinfo.Get<int>("pid");
        }

        while (true)
        {
            using (AndroidJavaObject meminfo = new AndroidJavaObject("android.app.ActivityManager$MemoryInfo"))
            {
                am.Call("getMemoryInfo", meminfo);
                s_free = (uint)meminfo.Get<long>("availMem");
            }

            AndroidJavaObject[] processmem = am.Call<AndroidJavaObject[]>("getProcessMemoryInfo", new int[] { pid });

            if (processmem.Length > 0)
            {
                // getTotalPss reports kilobytes, hence the factor of 1024; the product is computed
                // as int before the cast to uint.
                s_used = (uint)(1024 * processmem[0].Call<int>("getTotalPss"));

                for (int i = 0; i < processmem.Length; i++)
                {
                    processmem[i].Dispose();
                }
            }

            // The loop has no exit, so the thread runs for the life of the process.
            Thread.Sleep(1000);
        }
    }

    public static uint Free { get { return s_free; } }
    public static uint Used { get { return s_used; } }
}
