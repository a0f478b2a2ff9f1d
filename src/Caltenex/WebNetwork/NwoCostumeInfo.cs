/*
 * Serializable record of a costume's uid, its type and a new flag.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoCostumeInfo
	{

		public int costume_uid;

		public int costume_type;

		public bool isNew;
	}
}
