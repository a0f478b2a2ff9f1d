/*
 * Shows a dialog with a reward's icon, name and detail text, using what the Reward object already
 * resolved.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	public class RewardDetailDialog : MonoBehaviour
	{
		[SerializeField]
		private DialogControl _dialog = null;

		[SerializeField]
		private Text _itemNameLabel = null;

		[SerializeField]
		private Text _itemDetailLabel = null;

		[SerializeField]
		private RewardIconControl _rewardIcon = null;

		public void Show(Reward reward)
		{
			// 多重呼出し防止
			if (_dialog.gameObject.activeInHierarchy) { return; }

			_rewardIcon.Reward = reward;
			_itemNameLabel.text = reward.Name;
			_itemDetailLabel.text = reward.Detail;
			_dialog.Show();
		}
	}
}
