/*
 * Serializable record holding only a tank instance id and its lock and new flags.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoTankflag
	{

		public long id;
		public bool isLock;
		public bool isNew;
	}
}
