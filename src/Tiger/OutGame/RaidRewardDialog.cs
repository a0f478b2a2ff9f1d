/*
 * Setup writes a raid's boss reward and ranking band rewards into two texts, each reward shown by
 * its Reward display string; Show opens the dialog that holds them.
 */
using System.Linq;
using Caltenex.WebNetwork;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	/// <summary>
	/// The raid's reward list: what defeating the boss gives and what each ranking band gives.
	/// </summary>
	public class RaidRewardDialog : MonoBehaviour
	{
		public DialogControl dialog;
		[SerializeField] private Text _defeatRewardText;
		[SerializeField] private Text _rankingRewardText;

		public void Setup(NwoRaidInformation raidInfo)
		{
			// A null raid leaves both texts as they were.
			if (raidInfo == null) return;
			if (_defeatRewardText != null && raidInfo.defeat_reward != null)
			{
				_defeatRewardText.text = string.Join("\n", raidInfo.defeat_reward.Select(a => new Reward(a).DisplayString).ToArray());
			}
			if (_rankingRewardText != null && raidInfo.ranking_reward_list != null)
			{
				// Each band becomes one line; start_rank 1 and end_rank 10 give "1-10: " followed
				// by that band's rewards, joined by commas.
				_rankingRewardText.text = string.Join("\n", raidInfo.ranking_reward_list.Select(band =>
					string.Format("{0}-{1}: {2}", band.start_rank, band.end_rank,
						string.Join(", ", band.rewards.Select(a => new Reward(a).DisplayString).ToArray()))).ToArray());
			}
		}

		public void Show()
		{
			dialog.Show();
		}
	}
}
