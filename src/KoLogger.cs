/*
 * Static logger that records each Log, LogWarning and LogError call as a LogEntry in two places: a
 * per-category linked list and one combined list in call order. It then echoes the text to the
 * Unity console and raises the matching event. Categories are created on first use by GetLogList,
 * which every recording method goes through, and the All name maps to the combined list rather
 * than to a category of its own. LogException only forwards to the console and its event, and
 * records nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class KoLogger
{
    public enum LogType
    {
        Info,
        Warning,
        Error,
        Exception,
    }

    /// <summary>
    /// One recorded message; file, line, callingType and stackTrace are set by GetMetaFromStack,
    /// which fills them with empty values.
    /// </summary>
    public class LogEntry
    {
        public LogType type;
        public string category;
        public string message;
        public Type callingType;
        public int line;
        public string file;
        public string stackTrace;
        public DateTime logTime;
    }

    private class PersistentData
    {
        public string selectedCategory = UNCATEGORIZED;
        public List<string> categories = new List<string>();
        public Dictionary<string, LinkedList<LogEntry>> logs =
            new Dictionary<string, LinkedList<LogEntry>>();
    }

    /// <summary>
    /// Subscribers get the already formatted string, not the original message object.
    /// </summary>
    public delegate void LogEvent(object message);
    public delegate void LogExceptionEvent(Exception exception);
    public static event LogEvent onLog;
    public static event LogEvent onLogWarning;
    public static event LogEvent onLogError;
    public static event LogExceptionEvent onLogException;

    static string selectedCategory = UNCATEGORIZED;
    static List<string> categories = new List<string>();
    /// <summary>
    /// Every entry from the three recording methods in call order; GetLogList hands this list out
    /// for the All category.
    /// </summary>
    static LinkedList<LogEntry> orderedLogs = new LinkedList<LogEntry>();
    /// <summary>
    /// Per-category entry lists, created lazily by GetLogList; each entry here also sits in
    /// orderedLogs.
    /// </summary>
    static Dictionary<string, LinkedList<LogEntry>> logs =
        new Dictionary<string, LinkedList<LogEntry>>();

    public static string LogFilePath
    {
        get { return Application.persistentDataPath + @"/logex.json"; }
    }

    public static string SelectedCategory
    {
        // Reading a category that has not been seen registers it through GetLogList, so this
        // getter can add to categories and logs; All is never added this way because GetLogList
        // returns the combined list for it.
        get
        {
            if (!categories.Contains(selectedCategory)) {
                GetLogList(selectedCategory);
            }
            return selectedCategory;
        }
        set { selectedCategory = value; }
    }

    // ------------
    // --- LOGS ---
    // ------------

    public const string ALL = "All";
    public const string UNCATEGORIZED = "Uncategorized";

    /// <summary>
    /// The untagged overloads file their message under UNCATEGORIZED.
    /// </summary>
    public static void Log(object message)
    {
        Log(UNCATEGORIZED, message);
    }

    public static void LogWarning(object message)
    {
        LogWarning(UNCATEGORIZED, message);
    }

    public static void LogError(object message)
    {
        LogError(UNCATEGORIZED, message);
    }

    /// <summary>
    /// message must not be null, since ToString is called on it. The entry is built and stamped,
    /// then appended to its category list and to the combined list before the console echo and the
    /// onLog event.
    /// </summary>
    public static void Log(string category, object message)
    {
        LinkedList<LogEntry> logEntries = GetLogList(category);
        string formattedMessage = message.ToString();
        LogEntry entry = new LogEntry
        {
            type = LogType.Info,
            message = formattedMessage,
            category = category
        };
        GetMetaFromStack(2, ref entry);
        logEntries.AddLast(entry);
        //	This is for the ALL category
        orderedLogs.AddLast(entry);
        Debug.Log(formattedMessage);
        if (onLog != null) onLog(formattedMessage);
    }

    /// <summary>
    /// Same flow as Log, but with Warning type, Debug.LogWarning and onLogWarning.
    /// </summary>
    public static void LogWarning(string category, object message)
    {
        LinkedList<LogEntry> logEntries = GetLogList(category);
        string formattedMessage = message.ToString();
        LogEntry entry = new LogEntry
        {
            type = LogType.Warning,
            message = formattedMessage,
            category = category
        };
        GetMetaFromStack(2, ref entry);
        logEntries.AddLast(entry);
        orderedLogs.AddLast(entry);
        Debug.LogWarning(formattedMessage);
        if (onLogWarning != null) onLogWarning(formattedMessage);
    }

    /// <summary>
    /// Same flow as Log, but with Error type, Debug.LogError and onLogError.
    /// </summary>
    public static void LogError(string category, object message)
    {
        LinkedList<LogEntry> logEntries = GetLogList(category);
        string formattedMessage = message.ToString();
        LogEntry entry = new LogEntry
        {
            type = LogType.Error,
            message = formattedMessage,
            category = category
        };
        GetMetaFromStack(2, ref entry);
        logEntries.AddLast(entry);
        orderedLogs.AddLast(entry);
        Debug.LogError(formattedMessage);
        if (onLogError != null) onLogError(formattedMessage);
    }

    /// <summary>
    /// Because arg0 is required, a two-argument call such as Log("Net", "ready") can only bind to
    /// Log(string, object); the text is formatted once here and passed on as a plain message.
    /// </summary>
    public static void Log(string category, string format, object arg0, params object[] args)
    {
        Log(category, string.Format(format, Prepend(arg0, args)));
    }

    public static void LogWarning(string category, string format, object arg0, params object[] args)
    {
        LogWarning(category, string.Format(format, Prepend(arg0, args)));
    }

    public static void LogError(string category, string format, object arg0, params object[] args)
    {
        LogError(category, string.Format(format, Prepend(arg0, args)));
    }

    /// <summary>
    /// Builds the full argument array with arg0 first: Prepend(3, [5]) gives [3, 5], so "{0} of
    /// {1}" becomes "3 of 5".
    /// </summary>
    private static object[] Prepend(object arg0, object[] args)
    {
        object[] all = new object[args.Length + 1];
        all[0] = arg0;
        args.CopyTo(all, 1);
        return all;
    }

    /// <summary>
    /// Nothing is stored, so exceptions logged here do not appear in any list from GetLogList.
    /// </summary>
    public static void LogException(Exception exception)
    {
        Debug.LogException(exception);
        if (onLogException != null) onLogException(exception);
    }

    /// <summary>
    /// All returns the shared combined list itself, so a caller that changes it changes the
    /// history. Any other name, even a new one, is added to categories and gets an empty list on
    /// first request, so this never returns null.
    /// </summary>
    public static LinkedList<LogEntry> GetLogList(string category)
    {
        LinkedList<LogEntry> logList = null;
        if (category == ALL) {
            logList = orderedLogs;
        } else {
            if (!categories.Contains(category)) {
                categories.Add(category);
            }
            if (!logs.TryGetValue(category, out logList)) {
                LinkedList<LogEntry> newList = new LinkedList<LogEntry>();
                logs[category] = newList;
                logList = newList;
            }
        }
        return logList;
    }

    /// <summary>
    /// Drops the per-category lists, resets categories to All followed by Uncategorized, and
    /// selects All.
    /// </summary>
    public static void Clear()
    {
        logs.Clear();
        categories.Clear();
        categories.Add(ALL);
        categories.Add(UNCATEGORIZED);
        selectedCategory = ALL;
    }

    /// <summary>
    /// ToArray returns a new array, so callers can't change the registered category list through
    /// it.
    /// </summary>
    public static string[] GetCategories()
    {
        return categories.ToArray();
    }

    public static void SaveToDisc()
    {
    }

    public static bool LoadFromDisc()
    {
        bool success;
        success = false;
        return success;
    }

    /// <summary>
    /// Stamps logTime with local time and sets file, line, callingType and stackTrace to empty
    /// values.
    /// </summary>
    private static void GetMetaFromStack(int depth, ref LogEntry entry)
    {
        entry.file = String.Empty;
        entry.line = 0;
        entry.callingType = null;
        entry.stackTrace = String.Empty;
        entry.logTime = DateTime.Now;
    }

    private static string ConstructStackTrace(LogEntry entry, StackTrace stackTrace)
    {
        StringBuilder result = new StringBuilder();
        if (entry != null) {
            for (int i = 0; i < stackTrace.FrameCount; i++) {
                StackFrame frame = stackTrace.GetFrame(i);
                result.AppendFormat("{0}:{1} (at {2}:{3})\n",
                                    entry.callingType.Name,
                                    frame.GetMethod().Name,
                                    frame.GetFileName(),
                                    frame.GetFileLineNumber());
            }
        }
        return result.ToString();
    }
}
