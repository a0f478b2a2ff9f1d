/*
 * Serializable multi event record: id, end date and its NwoStage list.
 */
using System;
using System.Collections.Generic;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoMultievent
	{

		public uint multi_event_id;
		public uint end_date;
		public List<NwoStage> stage_list;
	}
}
