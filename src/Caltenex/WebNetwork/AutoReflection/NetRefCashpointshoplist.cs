/*
 * Provides a Replace entry point for cash-point shop lists; its body changes no state.
 */
using System.Collections.Generic;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefCashpointshoplist
	{
		public static void Replace(List<NwoCashpointshopcategory> list)
		{
		}
	}
}
