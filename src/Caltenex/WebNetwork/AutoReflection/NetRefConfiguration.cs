/*
 * Stores the received configuration object as the shared network data's configuration, replacing
 * any earlier one.
 */
namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefConfiguration
	{
		public static void ReplaceConfiguration(NwoConfiguration config)
		{
			Tiger.Common.Data.Instance.network_data.nwoConfiguration = config;
		}
	}
}
