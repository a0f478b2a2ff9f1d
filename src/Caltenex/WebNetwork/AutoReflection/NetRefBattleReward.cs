/*
 * Turns battle-result reward lists from the server into client Drop and Reward objects and hands
 * them to the shared ResultData.current through its setters. Each public entry point returns early
 * on a null or empty list, so the stored value is left as it was instead of being cleared.
 * HostAndLuck splits one mixed list by two category values read from the CommonKeyValue table and
 * sends each part through HostBonus and LuckBonus. The two private Convert overloads append to the
 * list passed by ref and skip null entries.
 */
using System.Collections.Generic;
using System.Linq;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefBattleReward
	{
		public static void Ordered(List<NwoDropchest> data)
		{
			if (data.IsNullOrEmpty())
			{
				return;
			}
			List<Tiger.OutGame.ResultData.Drop> dropList = new List<Tiger.OutGame.ResultData.Drop>();
			Convert(data, ref dropList);
			Tiger.OutGame.ResultData.current.SetDropList(dropList);
		}

		public static void FirstClear(List<NwoContent> data)
		{
			if (data.IsNullOrEmpty())
			{
				return;
			}
			List<Tiger.OutGame.Reward> rewardList = new List<Tiger.OutGame.Reward>();
			Convert(data, ref rewardList);
			Tiger.OutGame.ResultData.current.SetFirstClearReward(rewardList);
		}

		public static void ChallengeClear(List<NwoContent> data)
		{
			if (data.IsNullOrEmpty())
			{
				return;
			}
			List<Tiger.OutGame.Reward> rewardList = new List<Tiger.OutGame.Reward>();
			Convert(data, ref rewardList);
			Tiger.OutGame.ResultData.current.SetChallengeReward(rewardList);
		}

		public static void HostAndLuck(List<NwoDropReward> rewards)
		{
			if (rewards.IsNullOrEmpty())
			{
				return;
			}
			// The lambda captures the variable category, not its value, but FindAll runs at once,
			// so reassigning category below only changes the second filter. Rewards whose category
			// matches neither value are ignored.
			int category = GetCommonKeyValue(16000u);
			List<NwoDropchest> hostData = (from r in rewards.FindAll((NwoDropReward r) => r.category == category)
				select r.drop).ToList();
			HostBonus(hostData);
			category = GetCommonKeyValue(16001u);
			List<NwoDropchest> luckData = (from r in rewards.FindAll((NwoDropReward r) => r.category == category)
				select r.drop).ToList();
			LuckBonus(luckData);
		}

		public static void HostBonus(List<NwoDropchest> data)
		{
			if (data.IsNullOrEmpty())
			{
				return;
			}
			List<Tiger.OutGame.ResultData.Drop> dropList = new List<Tiger.OutGame.ResultData.Drop>();
			Convert(data, ref dropList);
			Tiger.OutGame.ResultData.current.SetHostBonus(dropList);
		}

		public static void LuckBonus(List<NwoDropchest> data)
		{
			if (data.IsNullOrEmpty())
			{
				return;
			}
			List<Tiger.OutGame.ResultData.Drop> dropList = new List<Tiger.OutGame.ResultData.Drop>();
			Convert(data, ref dropList);
			Tiger.OutGame.ResultData.current.SetLuckBonusList(dropList);
		}

		private static void Convert(List<NwoContent> data, ref List<Tiger.OutGame.Reward> rewardList)
		{
			if (data.IsNullOrEmpty())
			{
				return;
			}
			for (int i = 0; i < data.Count; i++)
			{
				NwoContent nwoContent = data[i];
				if (nwoContent != null)
				{
					rewardList.Add(new Tiger.OutGame.Reward(nwoContent));
				}
			}
		}

		private static void Convert(List<NwoDropchest> data, ref List<Tiger.OutGame.ResultData.Drop> dropList)
		{
			if (data.IsNullOrEmpty())
			{
				return;
			}
			for (int i = 0; i < data.Count; i++)
			{
				NwoDropchest nwoDropchest = data[i];
				// Drops without content are skipped, so dropList can be shorter than data. If
				// every entry is skipped, the caller still passes an empty list to its setter.
				if (nwoDropchest != null && nwoDropchest.content != null)
				{
					dropList.Add(new Tiger.OutGame.ResultData.Drop(nwoDropchest));
				}
			}
		}

		private static int GetCommonKeyValue(uint id)
		{
			return DBaccessor.DB.Instance.CommonKeyValue.IntValue(id);
		}
	}
}
