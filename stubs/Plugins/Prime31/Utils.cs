// Stand-in for Prime31.Utils: logObject writes an object (or each item of a list) to the log.
using System.Collections;
using UnityEngine;

namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object obj)
		{
			var list = obj as IList;
			if (list == null)
			{
				Debug.Log(obj == null ? "null" : JsonUtility.ToJson(obj));
				return;
			}
			Debug.Log("[" + list.Count + " items]");
			foreach (var item in list)
			{
				Debug.Log(item == null ? "null" : JsonUtility.ToJson(item));
			}
		}
	}
}
