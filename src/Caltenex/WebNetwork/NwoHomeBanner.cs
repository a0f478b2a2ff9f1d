/*
 * Serializable home banner record: id, event type, bundle and image names, priority, action code
 * and end datetime.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoHomeBanner
	{

		public uint banner_id;
		public uint event_type;
		public string bundle = string.Empty;
		public string image = string.Empty;
		public int priority;
		public uint action;
		public long end_datetime;
	}
}
