/*
 * Serializable login bonus record: id, title, bundle, image, priority, a schedule of NwoContent
 * rewards, a list of integer dates and the current day.
 */
using System;
using System.Collections.Generic;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoLoginbonus
	{

		public uint bonus_id;
		public string title = string.Empty;
		public string bundle = string.Empty;
		public string image = string.Empty;
		public int priority;
		public List<NwoContent> bonus_schedule;
		public List<int> more_precious_date;
		public int day;
	}
}
