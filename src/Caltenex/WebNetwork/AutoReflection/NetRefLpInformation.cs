/*
 * Accepts LP information data and leaves all state unchanged.
 */
namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefLpInformation
	{
		public static void Replace(NwoLpInformation data)
		{
		}
	}
}
