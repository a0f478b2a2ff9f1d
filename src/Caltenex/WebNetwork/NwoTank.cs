/*
 * Serializable tank instance: long instance id, tank id, level, and lock and new flags.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoTank
	{

		public long id;
		public uint tank_id;
		public int level;
		public bool isLock;
		public bool isNew;
	}
}
