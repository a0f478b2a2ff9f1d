/*
 * Serializable slot record: slot id, character, end time, stage, and force-end and use-item flags.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoGooutslot
	{
		public int slot_id;
		public uint character_id;
		public long endtime_at;
		public uint stage_id;
		public bool force_end;
		public bool use_item;
	}
}
