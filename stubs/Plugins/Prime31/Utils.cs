// Stand-in for Prime31.Utils: logObject writes an object's public fields (or each item of a list)
// to the log.
using System.Collections;
using System.Linq;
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
				Debug.Log(Describe(obj));
				return;
			}
			Debug.Log("[" + list.Count + " items]");
			foreach (var item in list)
			{
				Debug.Log(Describe(item));
			}
		}

		static string Describe(object obj)
		{
			if (obj == null)
				return "null";
			var fields = obj.GetType().GetFields().Select(f => f.Name + ": " + f.GetValue(obj));
			return obj.GetType().Name + " { " + string.Join(", ", fields) + " }";
		}
	}
}
