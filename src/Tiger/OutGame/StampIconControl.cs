using UnityEngine;
using UnityEngine.UI;
using DBaccessor;

namespace Tiger.OutGame
{
	/// <summary>
	/// One palette cell; assigning a null stamp hides the icon and clears the count.
	/// </summary>
	public class StampIconControl : MonoBehaviour, IDataHandler<Stamp>
	{
		[Tooltip("アイコン(必須)")]
		public Image stampIcon;
		[Tooltip("所持数(オプション)")]
		public Text stampNumber;
		private Stamp _stamp;
		
		public Stamp stamp
		{
			get
			{
				return _stamp;
			}
			set
			{
				_stamp = value;
				
				if (_stamp != null)
				{
					// The icon is not re-enabled here; SubscribeToImage enables it when the sprite
					// arrives, so a cell cleared with null shows again after reuse.
					ImageCache.SubscribeToImage(stampIcon, _stamp.stamp);
				}
				else
				{
					stampIcon.enabled = false;
					if (stampNumber)
						stampNumber.text = null;
				}
			}
		}
		
		public int count
		{
			set
			{
				if (stampNumber)
				{
					// Count text comes from message 13072.
					stampNumber.text = Message.MessageManager.Instance.GetMessage(13072, value);
				}
			}
		}
		
		public void SetData(Stamp stamp)
		{
			this.stamp = stamp;
		}
	}
}
