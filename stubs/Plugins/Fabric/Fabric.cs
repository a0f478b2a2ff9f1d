// Stand-in for Fabric (Fabric.Internal.FabricInit, Fabric.Internal.Crashlytics.CrashlyticsInit,
// Fabric.Answers.Answers): the init components start nothing, the Answers events are written to
// the log and sent nowhere.
using UnityEngine;

namespace Fabric.Internal
{
	public class FabricInit : MonoBehaviour
	{
	}
}

namespace Fabric.Internal.Crashlytics
{
	public class CrashlyticsInit : MonoBehaviour
	{
	}
}

namespace Fabric.Answers
{
	public static class Answers
	{
		public static void LogSignUp(string method, bool? success)
		{
			Debug.LogFormat("[Answers] sign up: {0}, {1}", method, success);
		}

		public static void LogLogin(string method, bool? success)
		{
			Debug.LogFormat("[Answers] login: {0}, {1}", method, success);
		}

		public static void LogLevelStart(string level)
		{
			Debug.LogFormat("[Answers] level start: {0}", level);
		}

		public static void LogLevelEnd(string level, double? score, bool? success)
		{
			Debug.LogFormat("[Answers] level end: {0}, {1}, {2}", level, score, success);
		}
	}
}
