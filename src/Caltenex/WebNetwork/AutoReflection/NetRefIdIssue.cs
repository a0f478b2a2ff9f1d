/*
 * Writes the account transfer details received from the server into the shared network data, one
 * setter each: the inheritance id, its password, the platform id, the compensation coin count and
 * the other-platform flag.
 */
using Tiger.Common;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefIdIssue
	{
		public static void ReplaceId(string inheritance_id)
		{
			Data.Instance.network_data.inheritance_id = inheritance_id;
		}

		public static void ReplacePassword(string password)
		{
			Data.Instance.network_data.id_password = password;
		}

		public static void ReplaceComfirmPlatformId(int platform_id)
		{
			Data.Instance.network_data.platform_id = platform_id;
		}

		public static void ReplaceCompensationCoinNum(int compensation_coin_num)
		{
			Data.Instance.network_data.compensation_coin_num = compensation_coin_num;
		}

		public static void ReplaceOtherPlatform(bool is_other_platform)
		{
			Data.Instance.network_data.is_other_platform = is_other_platform;
		}
	}
}
