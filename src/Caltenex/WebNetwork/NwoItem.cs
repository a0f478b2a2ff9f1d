/*
 * Serializable record pairing an item id with an integer value.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoItem
	{

		public uint item_id;
		public int value;
	}
}
