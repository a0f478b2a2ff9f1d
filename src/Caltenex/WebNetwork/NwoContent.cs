/*
 * Serializable record pairing a group and an id with a count; reward, drop and schedule records
 * reuse it.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoContent
	{

		public int group;
		public uint id;
		public int num;
	}
}
