/*
 * Shows an enlarged card image and fades it in and out through the CompositeAnimatorGroup on the
 * same object. In card-album list mode it hides the limit-up level and cloth icons first.
 */
using UnityEngine;
using UniRx;

namespace Tiger.OutGame
{
	public class CardZoomControl : MonoBehaviour
	{
		public CardImageControl cardImageControl;

		public GameObject limitUpLevel;
		public GameObject clothIconOff;
		public GameObject clothIconOn;

		/// <summary>
		/// Write-only; the card is passed straight to the image control.
		/// </summary>
		public Card card
		{
			set
			{
				cardImageControl.card = value;
			}
		}

		/// <summary>
		/// 表示する
		/// </summary>
		public void FadeIn()
		{
			// KF2:カードアルバムの時はポップのカードの表示を一部消す
			if (Common.LocalSaveData.Instance.listMode == ListControl.ListMode.CardAlbum)
			{
				if (this.limitUpLevel != null)
				{
					this.limitUpLevel.SetActive(false);
				}

				if (clothIconOff != null)
				{
					clothIconOff.SetActive(false);
				}

				if (clothIconOn != null)
				{
					clothIconOn.SetActive(false);
				}
			}

			// Looked up on each call, so the CompositeAnimatorGroup must sit on this same
			// GameObject.
			this.GetComponent<CompositeAnimatorGroup>().FadeIn(false);
		}

		/// <summary>
		/// 非表示にする
		/// </summary>
		public void FadeOut()
		{
			this.GetComponent<CompositeAnimatorGroup>().FadeOut();
		}
	}
}
