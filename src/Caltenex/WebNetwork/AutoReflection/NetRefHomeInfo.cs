/*
 * Pushes the present count and the shop badge flag into the current player's observable values.
 */
using Tiger.OutGame;
using UnityEngine;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefHomeInfo : MonoBehaviour
	{
		public static void PresentNum(int num)
		{
			PlayerStatus.current.presentCount.Value = num;
		}

		public static void ShopUpdated(bool updated)
		{
			PlayerStatus.current.shopBadge.Value = updated;
		}
	}
}
