/*
 * Stores the received multi event list by reference in MultiMainControl's static field; the two
 * stage methods accept data and do nothing.
 */
using System.Collections.Generic;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefMultiEvent
	{
		public static void Replace(List<NwoMultievent> data)
		{
			MultiMainControl.eventList = data;
		}

		public static void UpdateStageSingle(uint event_id, NwoStage data)
		{
		}

		public static void RespaceStage(uint event_id, List<NwoStage> data)
		{
		}
	}
}
