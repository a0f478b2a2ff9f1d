/*
 * Serializable mission record: id, count, progress and end time.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoMission
	{

		public uint mission_id;
		public int count;
		public int progress;
		public long end_time;
	}
}
