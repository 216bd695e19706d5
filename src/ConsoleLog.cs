/*
 * Keeps one persistent instance that collects messages from Unity, the ZENLANIX logger and
 * unhandled domain exceptions into a bounded queue, and uploads dumps of that queue through
 * RemoteSaves. Every source goes through the static HandleLog, which raises _logCallback. The
 * instance's Console_logCallback queues each message and uploads at once on exceptions. Only the
 * first instance to wake in play mode attaches these hooks; later ones deactivate their
 * GameObject.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ZENLANIX;

public class ConsoleLog : MonoBehaviour
{
  //==========================================================================
  // MESSAGE COLLECTIONS
  //==========================================================================
  public Queue<string> _logs = new Queue<string>();
  /// <summary>
  /// Set by the first Awake; any later copy finds it non-null and disables itself.
  /// </summary>
  public static ConsoleLog instance;

  /// <summary>
  /// Shared text buffer that GetLogDumpRaw, GetLogDump and Display each clear before rebuilding.
  /// </summary>
  StringBuilder _sb = new StringBuilder();
  /// <summary>
  /// Base budget for GetLogDump; the actual cap adds 10000 to it.
  /// </summary>
  const int MAX_CRASH_LOG_SIZE = 20000;
  

  //==========================================================================
  static public event Action<string, string, LogType> _logCallback;
  static public event Action<object, UnhandledExceptionEventArgs> _onUnhandledException;

  //==========================================================================
  void Awake()
  {
    // Hooks attach only in play mode, but instance is assigned either way.
    if (Application.isPlaying)
    {
      if (instance != null)
      {
        gameObject.SetActive(false);
        return;
      }

      // These subscriptions are never removed in this class, so they last as long as the domain.
      AppDomain.CurrentDomain.UnhandledException += OnUnresolvedException;
      Application.logMessageReceived += HandleLog;
      ZENLANIX.Debug._handleLogCallback += HandleLog;
      _logCallback += Console_logCallback;
    }

    instance = this;
    DontDestroyOnLoad(this);
  } // Awake

  //==========================================================================
  string GetLogFilename()
  {
    return string.Format("{0}/log.txt", Application.persistentDataPath);
  } // GetLogFilename

  FileStream _logFs;
  byte[] _logLineTerminator = StringExtensions.GetBytes("\n");
  int _logLineTerminatorLen;


  //==========================================================================
  static public void HandleLog(string logMessage, string stackTrace, LogType type)
  {
    // Every log source funnels through here, so code that subscribes to _logCallback sees Unity,
    // domain and ZENLANIX messages alike.
    if (_logCallback != null)
    {
      _logCallback(logMessage, stackTrace, type);
    }
  } // HandleLog

  //==========================================================================
  public void OnUnresolvedException(object sender, UnhandledExceptionEventArgs args)
  {
    // Listeners run before the null checks below, so they may receive null arguments.
    if (_onUnhandledException != null)
    {
      _onUnhandledException(sender, args);
    }

    if (args == null)
    {
      return;
    }

    if (args.ExceptionObject == null)
    {
      return;
    }

    try
    {
      Type objType = args.ExceptionObject.GetType();
      
      // Matches System.Exception or any derived type; any other thrown object is described by its
      // ToString instead.
      if (objType.IsSubclassOf(typeof(System.Exception)) || objType == typeof(System.Exception))
      {
        Exception exception = (Exception)args.ExceptionObject;
        string logMessage = string.Format("OnUnresolvedException\n{0}: {1}\nisTerminating({2})",
                                          exception.ToString(),
                                          exception.Message,
                                          args.IsTerminating.ToString());
        // Logging as LogType.Exception makes Console_logCallback queue it and upload a dump.
        HandleLog(logMessage, exception.StackTrace, LogType.Exception);
      }
      else  // not an exception
      {
        string objectDesc = "unknown";
        if (args.ExceptionObject != null)
        {
          objectDesc = args.ExceptionObject.ToString();
        }
        HandleLog("OnUnresolvedException: Unknown Exception Type: " + objectDesc, string.Empty, LogType.Exception);
      }
    }
    catch (System.Exception e)
    {
      HandleLog("OnUnresolvedException: Failed to resolve exception: " +
                              e.GetType() + ": " + e.Message,
                              e.StackTrace,
                              LogType.Exception);
    }
  } // OnUnresolvedException

  //==========================================================================
  public void SendLogDump(bool stackTrace, RemoteSaves.LogDumpType logDumpType)
  {
    // The ERROR marker and current call stack are queued before the dump is built, so they appear
    // at its end.
    if (stackTrace)
    {
      AddMessage("ERROR!");
      AddMessage(StackTraceUtility.ExtractStackTrace());
    }

    RemoteSaves.instance.UploadLogDump(GetLogDump(), logDumpType, null);
  } // SendLogDump

  //==========================================================================
  void Console_logCallback(string logMessage, string stackTrace, LogType type)
  {
    // An exception adds three queue entries (message, the type name, stack trace) and then uploads
    // the whole queue.
    if (type == LogType.Exception)
    {
      AddMessage(logMessage);
      AddMessage(type.ToString());
      AddMessage(stackTrace);

      string logDump = GetLogDump();
      RemoteSaves.LogDumpType logDumpType = RemoteSaves.LogDumpType.GenericError;
      // Messages containing OOSException upload as OOS; every other exception uploads as
      // GenericError.
      if (logMessage.Contains("OOSException"))
        logDumpType = RemoteSaves.LogDumpType.OOS;
      RemoteSaves.instance.UploadLogDump(logDump, logDumpType, logMessage);
    }
    else
    {
      AddMessage(logMessage);
    }
  } // Console_logCallback



  //==========================================================================
  void Start()
  {
    // Turns the component off after its first frame; the event subscriptions made in Awake keep
    // delivering messages.
    enabled = false;
  } // Start

  //==========================================================================
  public void AddMessage(string msg)
  {
    AddMessage(msg, false);
  }
  
  //==========================================================================
  public void AddMessage(string msg, bool alsoLog)
  {
    if (msg.IsEmpty())
      return;

    _logs.Enqueue(msg);
    // Caps the queue at 200 entries, so the 201st message pushes out the oldest.
    while (_logs.Count > 200)
      _logs.Dequeue();
  } // AddMessage

  //==========================================================================
  public void Clear()
  {
    _logs.Clear();
  } // Clear

  //==========================================================================
  public string GetLogDumpRaw(int numMessages)
  {
    // Keeps only the last numMessages entries. With 10 queued and numMessages 3, linesFromEnd runs
    // 10 down to 1, so the 8th to 10th are appended.
    _sb.Length = 0;
    
    int count = _logs.Count;
    int counter = 0;
    
    foreach (string s in _logs)
    {
      int linesFromEnd = count - counter;
      if (linesFromEnd <= numMessages)
      {
        _sb.AppendLine(s);
      }
      counter++;
    }

    return _sb.ToString();
  } // GetLogDumpRaw

  public string GetLogDump()
  {
    _sb.Length = 0;
    foreach (string s in _logs)
    {
      _sb.AppendLine(s);
    }

    StringBuilder sb = new StringBuilder();
    // Size is estimated at two bytes per character against a cap of 30000, which is 15000
    // characters.
    int currSize = 2;
    int maxSize = MAX_CRASH_LOG_SIZE + 10000;
    int dumpSize = _sb.Length * currSize;
    sb.AppendLine("\n\nlog dump size: " + dumpSize);
    if (dumpSize >= maxSize)
    {
      sb.AppendLine("log dump was greater than maxSize: " + dumpSize);
      // Drops the oldest text so the estimate meets the cap. A 20000-character log estimates
      // 40000, so (40000 - 30000) / 2 = 5000 characters are removed from the front.
      _sb.Remove(0, (dumpSize - maxSize) / currSize);
      dumpSize = _sb.Length * currSize;
      sb.AppendLine("new size: " + dumpSize);
    }

    // Inserts go in reverse, so the result reads: size report, separator, client debug info,
    // separator, messages. This header is added after trimming and is not counted toward the cap.
    _sb.Insert(0, "\n===================================================\n");
    _sb.Insert(0, HelperMethods.GetClientDebugInfo());
    _sb.Insert(0, "\n===================================================\n");
    _sb.Insert(0, sb.ToString());
    return _sb.ToString();
  } // GetLogDump

  //==========================================================================
  void Display()
  {
    // Permanently discards all but the newest 20 messages, then rebuilds _sb from them without
    // returning it.
    _sb.Length = 0;
    while (_logs.Count > 20)
      _logs.Dequeue();

    foreach (string s in _logs)
    {
      _sb.AppendLine(s);
    }
  } // Display

  //==========================================================================
  System.Collections.IEnumerator UnloadNextMessage()
  {
    // Every 5 seconds removes the oldest message and redisplays, restarting itself while messages
    // remain.
    yield return new WaitForSeconds(5);
    if(_logs.Count > 0)
    {
      _logs.Dequeue();
      Display();
    }
    if (_logs.Count > 0)
      StartCoroutine(UnloadNextMessage());
  } // UnloadNextMessage

  //==========================================================================
  string EscapeQuotes(string str)
  {
    string result = str;
    result = result.Replace(@"""", @"\""");
    result = result.Replace(@"'", @"'");
    return result;
  } // EscapeQuotes

  //==========================================================================
  void WebLog(string message)
  {
    // Sends the URL-escaped message to the hosting page's console.log through
    // Application.ExternalEval.
    Application.ExternalEval("console.log('" + WWW.EscapeURL(message) + "');");
  } // WebLog

  //==========================================================================
  void WebLogWarning(string message)
  {
    Application.ExternalEval("console.log('WARNING! " + WWW.EscapeURL(message) + "');");
  } // WebLogWarning

  //==========================================================================
  void WebLogError(string message)
  {
    Application.ExternalEval("console.log('ERROR! " + WWW.EscapeURL(message) + "');");
  } // WebLogError
} // ConsoleLog
