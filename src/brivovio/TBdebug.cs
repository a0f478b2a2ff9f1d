/*
 * Filters and forwards diagnostic output to Unity's console by category. The enabled categories
 * are kept as bits of one static integer, and every logging and assertion method checks it before
 * doing anything. Most methods carry Conditional attributes, so a call and its argument
 * expressions are compiled out unless the listed symbol (TB_DEBUG, TB_RELEASE or UNITY_ASSERTIONS)
 * is defined. A second path builds LogInfo records with trimmed stack frames into a static
 * in-memory list and announces each through OnLogAdded; GetLogCount and GetLogInfo read them back
 * and ClearLog empties them. SaveLog separately appends a message to a file in Unity's temporary
 * cache folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine;
using System.IO;

namespace brivovio
{
    /// <summary>
    /// デバッグクラス
    /// </summary>
    public class TBdebug
    {
        /// <summary>ログフィルタの種類.</summary>
        public enum LogFilter
        {
            /// <summary>
            /// Each value is a bit position in _logFilter, so values must stay at or below 30 to
            /// fall inside the bits EnableAll sets. System is bit value 1 and MultiMatching (19) is
            /// bit value 524288.
            /// </summary>
            System = 0,
            AssetBundle = 1,
            DB = 2,
            Message = 3,
            Effect = 4,
            InGame = 5,
            InGameDetail = 6,
            BattleDirection = 7,
            BattleCalc = 8,
            Sound = 9,
            ImageCache = 10,
            Parameter = 11,
            API = 12,
            OutGame = 13,
            Store = 14,
            RPC = 15,
            AI = 16,
            Chat = 17,
            StageCheck = 18,
            MultiMatching = 19,
        }

        /// <summary>
        /// One captured entry: Unity log type, category, the time and frame at construction, the
        /// text, and the call stack converted to StackInfo. Time and frame are fixed when the entry
        /// is built, not when it is later read.
        /// </summary>
        public class LogInfo
        {
            public LogType type;
            public LogFilter fillter;
            public float time;
            public int frame;
            public string log;
            public List<StackInfo> stackInfo;

            public LogInfo(LogType type, LogFilter fillter, string log, List<StackFrame> stackFrames)
            {
                this.type = type;
                this.fillter = fillter;
                // realtimeSinceStartup ignores Time.timeScale, so entry times keep advancing even
                // while game time is paused or scaled.
                this.time = Time.realtimeSinceStartup;
                this.frame = Time.frameCount;
                this.log = log;

                this.stackInfo = new List<StackInfo>();
                // Frames are copied in order, so index 0 is the innermost caller left after AddLog
                // has trimmed TBdebug's own frames.
                foreach (var frame in stackFrames)
                {
                    this.stackInfo.Add(new StackInfo(frame));
                }
            }
        }

        /// <summary>
        /// Flattens a StackFrame into plain fields so the entry no longer holds the frame object.
        /// GetFileName and GetFileLineNumber give null and 0 when the frame carries no file
        /// information.
        /// </summary>
        public class StackInfo
        {
            public string FileName;
            public string ClassName;
            public string MethodName;
            public int LineNumber;
            public StackInfo(StackFrame frame)
            {
                FileName = frame.GetFileName();
                ClassName = frame.GetMethod().ReflectedType.ToString();
                MethodName = frame.GetMethod().Name;
                LineNumber = frame.GetFileLineNumber();
            }
            public override string ToString()
            {
                return string.Format("{1}.{2}\nFile {0} [{3}]", FileName, ClassName, MethodName, LineNumber);
            }
        }
        
        //-- public

        public static void EnableAll()
        {
            // int.MaxValue sets bits 0 through 30, which covers every LogFilter value; bit 31
            // stays clear.
            _logFilter = int.MaxValue;
        }

        public static void DisableAll()
        {
            _logFilter = 0;
        }

        public static void EnableFilter(LogFilter filter)
        {
            // Sets the bit at the filter's value; for DB (2) this ORs in 1 << 2 = 4. Repeating the
            // call changes nothing.
            _logFilter |= (1 << (int)filter);
        }

        public static void DisableFilter(LogFilter filter)
        {
            // Clears only that bit. Starting from EnableAll, disabling DB leaves int.MaxValue &
            // ~4, so every other category still logs.
            _logFilter &= ~(1 << (int)filter);
        }

        //-- file save
        private const string _logFileName = "/errorlog.txt";
        /// <summary>
        /// Has the shape of Unity's Application.LogCallback (message, stack trace, type), so it can
        /// be attached to Application.logMessageReceived. It ignores the filter bits and carries no
        /// Conditional attribute, so it runs in every build.
        /// </summary>
        public static void SaveLog(string logString, string stackTrace, LogType type)
        {
            //-- save

            string path = Application.temporaryCachePath;

            // The cache folder may be missing. Creating it first keeps File.Open from failing with
            // DirectoryNotFoundException.
            if( !Directory.Exists( path ) )
            {
                Directory.CreateDirectory( path );
            }

            // OpenOrCreate plus the seek to the end appends each record after earlier ones instead
            // of overwriting the start of the file.
            FileStream fs = File.Open( path + _logFileName, FileMode.OpenOrCreate );
            fs.Seek( 0, SeekOrigin.End );

            StreamWriter sw = new StreamWriter( fs );


            // Each record has three labelled parts. WriteLine adds the terminator after the stack
            // trace.
            string s = "type:" + type.ToString() + "\n";

            s += "logString:" + logString + "\n";
            s += "stackTrace:" + stackTrace;
            
            sw.WriteLine( s );
            // Closing the StreamWriter flushes its buffered text to the file; without it the
            // record could stay unwritten.
            sw.Close();

            fs.Close();
        }
        
        /// <summary>
        /// Shifts the mask so the filter's bit lands at position 0. For Sound (9) after
        /// DisableFilter(Sound), bit 9 is 0, so this returns true and callers return early.
        /// </summary>
        public static bool IsDisableFilter(LogFilter filter)
        {
            return ((((_logFilter >> (int)filter)) & 1) != 1);
        }

        /// <summary>
        /// With two Conditional attributes the call is kept if either TB_DEBUG or TB_RELEASE is
        /// defined where it is called. Otherwise the call and its argument expressions vanish, so a
        /// condition with side effects would not run.
        /// </summary>
        [System.Diagnostics.Conditional("TB_DEBUG")]
        [System.Diagnostics.Conditional("TB_RELEASE")]
        public static void Assert(LogFilter filter, bool condition)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
            if (!condition)
            {
            }
        }

        [System.Diagnostics.Conditional("TB_DEBUG")]
        [System.Diagnostics.Conditional("TB_RELEASE")]
        public static void Assert(LogFilter filter, bool condition, string message)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
            if (!condition)
            {
            }
        }

        [System.Diagnostics.Conditional("TB_DEBUG")]
        [System.Diagnostics.Conditional("TB_RELEASE")]
        public static void Assert(LogFilter filter, bool condition, object message)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
            if (!condition)
            {
            }
        }

        [System.Diagnostics.Conditional("TB_DEBUG")]
        [System.Diagnostics.Conditional("TB_RELEASE")]
        public static void Assert(LogFilter filter, bool condition, UnityEngine.Object context)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
            if (!condition)
            {
            }
        }

        [System.Diagnostics.Conditional("TB_DEBUG")]
        [System.Diagnostics.Conditional("TB_RELEASE")]
        public static void Assert(LogFilter filter, bool condition, string message, UnityEngine.Object context)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
            if (!condition)
            {
            }
        }

        [System.Diagnostics.Conditional("TB_DEBUG")]
        [System.Diagnostics.Conditional("TB_RELEASE")]
        public static void Assert(LogFilter filter, bool condition, object message, UnityEngine.Object context)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
            if (!condition)
            {
            }
        }

        [System.Diagnostics.Conditional("TB_DEBUG")]
        [System.Diagnostics.Conditional("TB_RELEASE")]
        public static void AssertFormat(LogFilter filter, bool condition, string format, params object[] args)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
            if (!condition)
            {
            }
        }

        [System.Diagnostics.Conditional("TB_DEBUG")]
        [System.Diagnostics.Conditional("TB_RELEASE")]
        public static void AssertFormat(LogFilter filter, bool condition, UnityEngine.Object context, string format, params object[] args)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
            if (!condition)
            {
            }
        }

        /// <summary>
        /// Plain logs are kept only under TB_DEBUG, while warnings, errors and exceptions are also
        /// kept under TB_RELEASE.
        /// </summary>
        [System.Diagnostics.Conditional("TB_DEBUG")]
        public static void Log(LogFilter filter, object message, UnityEngine.Object context)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
            // Passing context lets the Unity console highlight that object when the entry is
            // selected.
            UnityEngine.Debug.Log(message, context);
        }

        [System.Diagnostics.Conditional("TB_DEBUG")]
        public static void Log(LogFilter filter, object message)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
            UnityEngine.Debug.Log(message);
        }

        [System.Diagnostics.Conditional("TB_DEBUG")]
        public static void LogFormat(LogFilter filter, string format, params object[] args)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
            // args go to Unity's formatter unchanged, so a format string with more placeholders
            // than args throws FormatException there.
            UnityEngine.Debug.LogFormat(format, args);
        }

        /// <summary>
        /// UNITY_ASSERTIONS is Unity's own assertion symbol, so these calls are also kept in builds
        /// where Unity assertions are on.
        /// </summary>
        [System.Diagnostics.Conditional("TB_DEBUG")]
        [System.Diagnostics.Conditional("TB_RELEASE")]
        [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
        public static void LogAssertion(LogFilter filter, object message)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
        }

        [System.Diagnostics.Conditional("TB_DEBUG")]
        [System.Diagnostics.Conditional("TB_RELEASE")]
        [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
        public static void LogAssertion(LogFilter filter, object message, UnityEngine.Object context)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
        }

        [System.Diagnostics.Conditional("TB_DEBUG")]
        [System.Diagnostics.Conditional("TB_RELEASE")]
        [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
        public static void LogAssertionFormat(LogFilter filter, string format, params object[] args)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
        }

        [System.Diagnostics.Conditional("TB_DEBUG")]
        [System.Diagnostics.Conditional("TB_RELEASE")]
        [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
        public static void LogAssertionFormat(LogFilter filter, UnityEngine.Object context, string format, params object[] args)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
        }

        /// <summary>
        /// Errors are kept under TB_RELEASE as well as TB_DEBUG.
        /// </summary>
        [System.Diagnostics.Conditional("TB_DEBUG")]
        [System.Diagnostics.Conditional("TB_RELEASE")]
        public static void LogError(LogFilter filter, object message)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
            UnityEngine.Debug.LogError(message);
        }

        [System.Diagnostics.Conditional("TB_DEBUG")]
        [System.Diagnostics.Conditional("TB_RELEASE")]
        public static void LogError(LogFilter filter, object message, UnityEngine.Object context)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
            UnityEngine.Debug.LogError(message, context);
        }

        [System.Diagnostics.Conditional("TB_DEBUG")]
        [System.Diagnostics.Conditional("TB_RELEASE")]
        public static void LogErrorFormat(LogFilter filter, string format, params object[] args)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
            UnityEngine.Debug.LogErrorFormat(format, args);
        }

        [System.Diagnostics.Conditional("TB_DEBUG")]
        [System.Diagnostics.Conditional("TB_RELEASE")]
        public static void LogErrorFormat(LogFilter filter, UnityEngine.Object context, string format, params object[] args)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
            UnityEngine.Debug.LogErrorFormat(context, format, args);
        }

        [System.Diagnostics.Conditional("TB_DEBUG")]
        [System.Diagnostics.Conditional("TB_RELEASE")]
        public static void LogException(LogFilter filter, System.Exception exception)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
            UnityEngine.Debug.LogException(exception);
        }

        [System.Diagnostics.Conditional("TB_DEBUG")]
        [System.Diagnostics.Conditional("TB_RELEASE")]
        public static void LogException(LogFilter filter, System.Exception exception, UnityEngine.Object context)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
            UnityEngine.Debug.LogException(exception, context);
        }

        [System.Diagnostics.Conditional("TB_DEBUG")]
        [System.Diagnostics.Conditional("TB_RELEASE")]
        public static void LogWarning(LogFilter filter, object message)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
            UnityEngine.Debug.LogWarning(message);
        }

        [System.Diagnostics.Conditional("TB_DEBUG")]
        [System.Diagnostics.Conditional("TB_RELEASE")]
        public static void LogWarning(LogFilter filter, object message, UnityEngine.Object context)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
            UnityEngine.Debug.LogWarning(message, context);
        }

        [System.Diagnostics.Conditional("TB_DEBUG")]
        [System.Diagnostics.Conditional("TB_RELEASE")]
        public static void LogWarningFormat(LogFilter filter, string format, params object[] args)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
            UnityEngine.Debug.LogWarningFormat(format, args);
        }

        [System.Diagnostics.Conditional("TB_DEBUG")]
        [System.Diagnostics.Conditional("TB_RELEASE")]
        public static void LogWarningFormat(LogFilter filter, UnityEngine.Object context, string format, params object[] args)
        {
            if (IsDisableFilter(filter))
            {
                return;
            }
            UnityEngine.Debug.LogWarningFormat(context, format, args);
        }

        //-- private
        [System.Diagnostics.Conditional("TB_DEBUG")]
        static void AddLog(LogType type, object message)
        {
            // StackTrace(true) requests file and line data. The first loop drops TBdebug's own
            // frames at the top of the stack. The second loop scans the rest and abandons the
            // entry if any outer caller is also a TBdebug method, so nothing is recorded while
            // TBdebug is already further up the stack.
            var st = new StackTrace(true);
            var sf = st.GetFrames().ToList();
            while (sf.Count != 0 && (sf.First().GetMethod().ReflectedType == typeof(TBdebug)))
            {
                sf.RemoveAt(0);
            }
            while (sf.Count != 0)
            {
                var f = sf[0];
                var m = f.GetMethod();
                if (m.ReflectedType == typeof(TBdebug))
                {
                    return;
                }
                sf.RemoveAt(0);
            }

            // The scan consumed the list, so it is rebuilt from the same trace and trimmed again
            // before being stored.
            sf = st.GetFrames().ToList();
            while (sf.Count != 0 && (sf.First().GetMethod().ReflectedType == typeof(TBdebug)))
            {
                sf.RemoveAt(0);
            }
            // This overload records under LogFilter.System and does not consult the filter bits. A
            // null message is stored as the text "Null".
            LogInfo logutil = new LogInfo(type, LogFilter.System, message != null ? message.ToString() : "Null", sf);
            // The entry is stored before handlers run, so a handler calling GetLogCount already
            // counts it.
            _logInfo.Add(logutil);
            // The event is null while no handler is attached; the check prevents a
            // NullReferenceException.
            if (OnLogAdded != null)
            {
                OnLogAdded(logutil);
            }
        }
        
        /// <summary>
        /// Like the overload above, but it keeps the caller's filter and skips the outer-caller
        /// scan. Entries are therefore recorded even when TBdebug appears further up the stack.
        /// </summary>
        [System.Diagnostics.Conditional("TB_DEBUG")]
        static void AddLog(LogType type, LogFilter fillter, object message)
        {
            var st = new StackTrace(true);
            var sf = st.GetFrames().ToList();
            while (sf.Count != 0 && (sf.First().GetMethod().ReflectedType == typeof(TBdebug)))
            {
                sf.RemoveAt(0);
            }
            LogInfo logutil = new LogInfo(type, fillter, message != null ? message.ToString() : "Null", sf);
            _logInfo.Add(logutil);
            if (OnLogAdded != null)
            {
                OnLogAdded(logutil);
            }
        }

        /// <summary>
        /// Raised once per stored entry, synchronously, on the thread that logged.
        /// </summary>
        public static event System.Action<LogInfo> OnLogAdded;

        public static void ClearLog()
        {
            // The list is emptied before OnLogsCleared runs, so handlers see a count of 0.
            _logInfo.Clear();
            if (OnLogsCleared != null)
            {
                OnLogsCleared();
            }
        }

        public static event System.Action OnLogsCleared;

        public static int GetLogCount()
        {
            return _logInfo.Count;
        }

        public static LogInfo GetLogInfo(int index)
        {
            // index must be in 0 to GetLogCount()-1; otherwise List's indexer throws
            // ArgumentOutOfRangeException. Entries are returned by reference, so a change made
            // through one reader is seen by every other reader.
            return _logInfo[index];
        }
        //-- member

        //--
        private static int _logFilter = int.MaxValue;
        /// <summary>
        /// Grows by one per AddLog call until ClearLog empties it; shared by every caller.
        /// </summary>
        private static List<LogInfo> _logInfo = new List<LogInfo>();

    }
}
