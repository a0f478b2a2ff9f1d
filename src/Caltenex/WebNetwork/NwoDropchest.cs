/*
 * Serializable record pairing an integer type with a single NwoContent.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoDropchest
	{

		public int type;
		public NwoContent content;
	}
}
