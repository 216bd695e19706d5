// Stand-in for UnityEngine.SystemInfo: the device's description, read from this machine where it has one.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static partial class SystemInfo
    {
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static string deviceModel { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }

        // No graphics device: the lowest values Unity reports.
        public static int graphicsShaderLevel { get { return 0; } }
        public static string graphicsDeviceVersion { get { return "Null Device"; } }
        public static bool SupportsTextureFormat(TextureFormat format) { return false; }
    }
}
