// Stand-in for UnityEngine.Debug: the log goes to the console.
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		internal static void Write(LogType type, string message, string stackTrace)
		{
			string prefix = type == LogType.Log ? "" : type.ToString().ToUpperInvariant() + ": ";
			if (type == LogType.Log || type == LogType.Warning) Console.WriteLine(prefix + message);
			else Console.Error.WriteLine(prefix + message + (string.IsNullOrEmpty(stackTrace) ? "" : "\n" + stackTrace));
		}

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Write(LogType.Log, Text(message), null); }
		/// <summary>
		/// The context is ignored here and in every overload below that takes one; Unity uses it to
		/// link the message to that object in the editor console.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogFormat(Object context, string format, params object[] args) { Log(string.Format(format, args)); }

		public static void LogWarning(object message) { Write(LogType.Warning, Text(message), null); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarning(string.Format(format, args)); }

		public static void LogError(object message) { Write(LogType.Error, Text(message), null); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { LogError(string.Format(format, args)); }

		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }

		/// <summary>
		/// The condition is always checked here; Unity marks its Assert methods conditional on
		/// UNITY_ASSERTIONS, so builds without that symbol drop the calls.
		/// </summary>
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Text(message), null); }
		public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) Write(LogType.Assert, string.Format(format, args), null); }
		public static void AssertFormat(bool condition, Object context, string format, params object[] args) { AssertFormat(condition, format, args); }
	}
}
