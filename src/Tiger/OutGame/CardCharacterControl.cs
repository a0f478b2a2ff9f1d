/*
 * Shows a card's face and body images: setting card subscribes each assigned Image to the card's
 * image through ImageCache, and setting null disables them instead.
 */
using Tiger.OutGame;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	/// <summary>
	/// カードのキャラ表示制御。
	/// </summary>
	public class CardCharacterControl : MonoBehaviour
	{
		/// <summary>
		/// 顔絵画像。
		/// </summary>
		public Image faceImage;

		/// <summary>
		/// 全身絵画像。
		/// </summary>
		public Image bodyImage;

		/// <summary>
		/// カード情報
		/// </summary>
		Card _card;
		public Card card
		{
			get { return _card; }
			// Either Image may be unassigned; each is checked before use, so a control with only a
			// face or only a body still works.
			set
			{
				_card = value;
				if (_card != null) {
					Debug.Log("card: " + _card);
					// 更新。
					if (faceImage)
						ImageCache.SubscribeToImage(faceImage, _card.faceImage);
					if (bodyImage)
						ImageCache.SubscribeToImage(bodyImage, _card.bodyImage);
				}
				else
				{
					if (faceImage)
						faceImage.enabled = false;
					if (bodyImage)
						bodyImage.enabled = false;
				}
			}
		}
	}
}
