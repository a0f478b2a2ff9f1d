/*
 * Serializable wave record: a wave id, plus arrays of following wave ids and rival ids.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoStagewave
	{
		public int wave_id;
		public int[] next_wave;
		public int[] rival_list;

	}
}
