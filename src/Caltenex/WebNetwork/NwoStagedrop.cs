/*
 * Serializable stage drop record holding a uid and an integer reality value.
 */
using System;

namespace Caltenex.WebNetwork
{
	[SerializableAttribute]
	public class NwoStagedrop
	{

		public int uid;

		public int reality;
	}
}
