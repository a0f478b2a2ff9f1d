/*
 * Displays a reward as an icon with a count label, and refreshes both whenever the Reward property
 * is assigned.
 */
using DBaccessor;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	public class RewardIconControl : DuplicatableContent
	{
		[SerializeField]
		private ButtonAdapter _button = null;

		[SerializeField]
		private Image _icon = null;

		[SerializeField]
		private Text _number = null;

		private Reward _reward;
		
		public ButtonAdapter Button
		{
			get { return _button; }
		}

		public Image Icon
		{
			get { return _icon; }
		}

		public Reward Reward
		{
			get { return _reward; }
			set
			{
				_reward = value;
				// Setting null stores null but leaves the current icon and count unchanged.
				if (_reward != null)
				{
					ImageCache.SubscribeToImage(_icon, _reward.IconResId, false);

					// The count label is optional; without one, only the icon is updated.
					if (_number != null)
					{
						_number.text = Message.MessageManager.Instance.GetMessage(12964u, _reward.Num);
					}
				}
			}
		}
	}
}
