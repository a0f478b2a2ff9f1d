/*
 * Serializable event chapter record: uid, priority, end date, rule URL, state, two NwoItem values
 * and its NwoStage list.
 */
using System;
using System.Collections.Generic;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoEventchapter
	{

		public uint uid;
		public int priority;
		public long end_date;
		public string rule_url = string.Empty;
		public uint chapter_state;
		public NwoItem event_item;
		public NwoItem event_current_item;
		public List<NwoStage> stage_list;
	}
}
