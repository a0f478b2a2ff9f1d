/*
 * Passes a received event result to the shared result data; Replace and Respace behave alike and
 * both ignore a null result.
 */
using Tiger.Common;
using DBaccessor;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefEventResult
	{
		public static void Replace(NwoEventresult event_result)
		{
			if (event_result == null)
			{
				return;
			}
			Data.Instance.ResultData.SetEventResult(event_result);
		}

		public static void Respace(NwoEventresult event_result)
		{
			if (event_result == null)
			{
				return;
			}
			Data.Instance.ResultData.SetEventResult(event_result);
		}
	}
}
