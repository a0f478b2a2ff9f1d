/*
 * Serializable record wrapping one NwoDropchest together with an integer category.
 */
using System;

namespace Caltenex.WebNetwork
{
	[SerializableAttribute]
	public class NwoDropReward
	{

		public NwoDropchest drop;

		public int category;
	}
}
