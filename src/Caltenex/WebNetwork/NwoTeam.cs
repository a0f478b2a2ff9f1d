/*
 * Serializable team record: team id, a long tank id and member ids as longs.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoTeam
	{

		public int team_id;
		public long tank_id;
		public long[] members;
	}
}
