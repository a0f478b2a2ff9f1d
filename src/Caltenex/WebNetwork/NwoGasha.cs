/*
 * Serializable gasha listing: id, title, bundle and image names, priority, end time, pickup card
 * ids, its NwoGashabutton array, and notice and provide URLs, with every string defaulting to
 * empty.
 */
using System;
using System.Collections.Generic;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoGasha
	{

		public uint gasha_id;
		public string title = string.Empty;
		public string bundle = string.Empty;
		public string image = string.Empty;
		public int priority;
		public long end_time;
		public List<uint> pickup_card_list;
		public NwoGashabutton[] gasha_button;
		public string notice_url = string.Empty;
		public string provide_url = string.Empty;
	}
}
