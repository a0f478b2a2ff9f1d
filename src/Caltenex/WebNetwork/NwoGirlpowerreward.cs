/*
 * Serializable record tying a character id and a rank to one NwoContent.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoGirlpowerreward
	{

		public uint character_id;
		public int rank;
		public NwoContent content;
	}
}
