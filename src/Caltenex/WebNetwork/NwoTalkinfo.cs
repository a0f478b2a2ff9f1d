/*
 * Serializable talk record: a talk id and whether it is new.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoTalkinfo
	{

		public uint talk_id;
		public bool is_new;
	}
}
