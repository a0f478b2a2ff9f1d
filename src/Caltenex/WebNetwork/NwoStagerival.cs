/*
 * Serializable rival entry: uid, table id and an array of drop integers.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoStagerival
	{

		public int uid;

		public int table_id;

		public int[] drop;

	}
}
