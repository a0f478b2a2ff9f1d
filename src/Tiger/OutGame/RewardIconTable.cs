/*
 * Fills a table of reward icons, giving the icon at each index the reward at the same index.
 */
using System;
using UnityEngine;
using Caltenex.WebNetwork;

namespace Tiger.OutGame
{

	[Serializable]
	class RewardIconTable : GenericContentsMaker<RewardIconControl, Reward>
	{
		public RewardIconControl[] ActiveIcons { get; private set; }

		public void SetData(params Reward[] data)
		{
			MakeAndSetActiveContents(data);
			// ActiveIcons is refreshed on every call, so it holds the icons built from the latest
			// data.
			ActiveIcons = GetContents(false);

			for (var i = 0; i < ActiveIcons.Length; i++)
			{
				var rewardData = data[i];
				// A null entry leaves that icon's earlier reward in place.
				if (rewardData == null)
				{
					continue;
				}

				var icon = ActiveIcons[i];

				icon.Reward = rewardData;
			}
		}
	}
}
