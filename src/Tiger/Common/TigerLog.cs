/*
 * Passes each warning message on to Unity's Debug.LogWarning unchanged.
 */
using UnityEngine;

namespace Tiger
{
	public static class TigerLog
	{
		public static void LogWarning(object message)
		{
			Debug.LogWarning(message);
		}
	}
}
