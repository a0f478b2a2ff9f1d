/*
 * Serializable search result holding only a list of NwoRoom entries.
 */
using System;
using System.Collections.Generic;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoMultieventsearch
	{

		public List<NwoRoom> room_list;
	}
}
