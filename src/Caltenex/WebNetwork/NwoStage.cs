/*
 * Serializable stage progress: id, remaining times, challenge state, best clear time, and cleared
 * and new flags.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoStage
	{

		public uint stage_id;
		public int remain_times;
		public int challenge_state;
		public int best_clear_time;
		public bool is_cleared;
		public bool is_new;
	}
}
