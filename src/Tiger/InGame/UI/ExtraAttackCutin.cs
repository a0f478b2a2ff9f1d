/*
 * Drives a card cut-in UI. Initialize sets the card, frame and name. It shows the holographic
 * front layer only when a front sprite is given, and resets the band's UV rect to the first value
 * it saw. Play fades the animator group in and sets IsFinish when the fade completes. Update
 * scrolls the band horizontally every frame.
 */
using UnityEngine;
using UnityEngine.UI;

using UniRx;

using Tiger.OutGame;

namespace Tiger.InGame.UI
{
	/// <summary>
	/// カットインコントローラー
	/// </summary>
	public class ExtraAttackCutin : MonoBehaviour
	{
		[SerializeField]
		private CompositeAnimatorGroup _animatorGroup;
		[SerializeField]
		private Image _cardImg;
		[SerializeField]
		private Image _cardFrontImage;
		[SerializeField]
		private Image _frameImg;
		[SerializeField]
		private Text _nameTxt;
		[SerializeField]
		private RawImage _bandImg;

		[SerializeField]
		private Kira _holographic;
		[SerializeField]
		private Material _holographicMaterial;

		[SerializeField]
		[Range(-1f, 1f)]
		[Tooltip("_bandImg uv scroll value for seconds.(-1.0～1.0)")]
		private float _bandUvX;

		private bool _isFinish;
		private Rect _bandUvBase;
		private Rect _bandUvBackup;
		private bool _isRectBackuped;

		public bool IsFinish
		{
			get { return _isFinish; }
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize(Sprite card, Sprite cardFront, Sprite frame, string name)
		{
			_cardImg.sprite		= card;
			_frameImg.sprite	= frame;
			_nameTxt.text		= name;

			if (null != _bandImg)
			{
				// The first-seen UV rect is kept, so each Initialize restarts the scroll from the
				// same place instead of where the last cut-in left it.
				if (!_isRectBackuped)
				{
					_bandUvBackup = _bandImg.uvRect;
					_isRectBackuped = true;
				}
				_bandImg.uvRect = _bandUvBackup;

				_bandUvBase = _bandUvBackup;
			}

			if (cardFront != null)
			{
				_cardImg.material = _holographicMaterial;

				_cardFrontImage.gameObject.SetActive(true);
				_cardFrontImage.sprite = cardFront;
				_holographic.enabled = true;
			}
			else
			{
				_cardImg.material = null;

				_cardFrontImage.gameObject.SetActive(false);
				_holographic.enabled = false;
			}
		}

		void Update()
		{
			BandUvAnimation();
		}

		/// <summary>
		/// 再生
		/// </summary>
		public void Play()
		{
			_isFinish = false;
			// IsFinish stays false from Play until the fade-in's completion event fires.
			_animatorGroup.FadeIn(true).onComplete.Subscribe(_ => { _isFinish = true; });
		}

		/// <summary>
		/// _bandImgのUVアニメーション
		/// </summary>
		private void BandUvAnimation()
		{
			if (null == _bandImg)
			{
				return;
			}

			float deltaTime = Time.deltaTime;

			// The % applies to the per-frame step, not the accumulated x. For example, _bandUvX
			// 0.5 at 60 fps adds about 0.0083 to x each frame.
			_bandUvBase.x += _bandUvX * deltaTime % 1.0f;
			_bandImg.uvRect = _bandUvBase;
		}
	}
}
