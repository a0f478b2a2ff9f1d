/*
 * Serializable record with the same three fields as NwoCostumeInfo: costume uid, type and new
 * flag.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoCostumeflag
	{

		public int costume_uid;

		public int costume_type;

		public bool isNew;
	}
}
