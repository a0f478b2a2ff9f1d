/*
 * Serializable record of the current LP and a full recovery time value.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoLpInformation
	{

		public uint current_lp;
		public uint full_recovery_time;
	}
}
