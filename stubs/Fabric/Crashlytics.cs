// Stand-in for Fabric's Crashlytics (crash reporting), a service that can't be had here: each
// call is recorded in `calls` and logged, nothing is sent and nothing is crashed.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static readonly List<string> calls = new List<string>();

        public static void Crash()
        {
            calls.Add("Crash");
            Debug.LogError("Crashlytics stand-in (not sent): a fatal crash was asked for");
        }

        public static void ThrowNonFatal()
        {
            calls.Add("ThrowNonFatal");
            Debug.LogError("Crashlytics stand-in (not sent): a non-fatal exception was asked for");
        }
    }
}
