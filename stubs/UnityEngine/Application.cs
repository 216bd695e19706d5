// Stand-in for UnityEngine.Application: the player's paths, frame rate, URL opening (logged), quitting,
// level loading (by SceneManager) and the log callback.
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable = 0,
        /// <summary>
        /// Unity also has ReachableViaCarrierDataNetwork with value 1, which this enum lacks.
        /// </summary>
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        [ThreadStatic] static bool inLogCallback;

        internal static void OnLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handlers = logMessageReceived;
            if (handlers == null || inLogCallback) return;
            inLogCallback = true;
            try
            {
                handlers(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Exception in log callback: " + e);
            }
            finally
            {
                inLogCallback = false;
            }
        }

        /// <summary>
        /// Always true here, while Unity gives false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Always a local network here, whatever the machine's real state, while Unity reports the
        /// device's current reachability.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        // A folder under the working directory.
        public static string persistentDataPath
        {
            get
            {
                string path = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath { get { return Path.Combine(Directory.GetCurrentDirectory(), "Data"); } }

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        // Browser JavaScript only exists in a web player; here it is logged.
        public static void ExternalEval(string script) { Debug.Log("Application.ExternalEval: " + script); }

        public static void Quit()
        {
            Host.Quit();
            Debug.Log("Application.Quit");
        }

        public static int loadedLevel { get { return SceneManagement.SceneManager.GetActiveScene().buildIndex; } }
        public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }
        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
        public static AsyncOperation LoadLevelAsync(int index) { return SceneManagement.SceneManager.LoadSceneAsync(index); }

        internal static void Reset()
        {
            targetFrameRate = -1;
            logMessageReceived = null;
        }
    }
}
