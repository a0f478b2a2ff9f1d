/*
 * Plays a rank-up effect that shows the stamina and follow limits before and after the new rank,
 * read from the player exp table. Show fills the texts, fades the effect in, plays a sound and
 * marks it unfinished. Either the fade-in completing or the base animation reaching its end marks
 * it finished. A button tap while unfinished skips to the end when _tapToSkip is set. Once
 * finished, a tap fades the effect out, calls the callback and deactivates the object.
 */
using static DBaccessor.SOUNDSE;

namespace Tiger.OutGame
{
	using UniRx;
    using System;
    using UnityEngine;
    using UnityEngine.UI;
	using DBaccessor;
	using Sound;

	/// <summary>
	/// ランクアップ演出
	/// </summary>
	public class PlayerRankUpEffectControl : MonoBehaviour
	{
		private struct PlayerRankData
		{
			public int Rank { get; private set; }
			public int StaminaMaxNum { get; private set; }
			public int FollowMaxNum { get; private set; }
			
			public PlayerRankData(int rank = 1)
			{
				// The table is indexed by rank, so both ranks must have table entries.
				PLAYEREXPTABLE table = DB.Instance.PlayerExpTable[(uint)rank];
				Rank = rank;
				StaminaMaxNum = table.Stamina;
				FollowMaxNum = table.FollowLimit;
			}
		}

		[SerializeField]
		bool _tapToSkip;

		[Header("Animation")]
		[SerializeField]
		CompositeAnimatorGroup _effectAnimator;
		[SerializeField]
		CompositeAnimator _baseAnimation;
		[SerializeField]
		Image _loopLightAnimationImage;
		
		[Header("Rank")]
		[SerializeField]
		Text _rankNum;
		
		[Header("Stamina")]
		[SerializeField]
		Text _staminaBeforeNum;
		[SerializeField]
		Text _staminaAfterNum;
		
		[Header("Follow")]
		[SerializeField]
		Text _followBeforeNum;
		[SerializeField]
		Text _followAfterNum;

		[Space]
		[SerializeField]
		Button _button;

		PlayerRankData _beforeData = default(PlayerRankData);
		PlayerRankData _afterData = default(PlayerRankData);

		Action _onComplete;

		bool _isFinished = true;

		public void Show(int beforeRank, int afterRank, Action onComplete = null)
		{
			// A non-positive rank returns without calling onComplete.
			if (beforeRank <= 0 || afterRank <= 0) {
				return;
			}
			
			// An equal or lower rank shows nothing and calls onComplete at once.
			if (beforeRank >= afterRank) { // 差がないなら呼ばれちゃダメ。呼ばないと思うが。
				if (onComplete != null) {
					onComplete();
				}
				return;
			}

			_beforeData = new PlayerRankData(beforeRank);

			SetTextNum(_staminaBeforeNum, _beforeData.StaminaMaxNum);
			SetTextNum(_followBeforeNum, _beforeData.FollowMaxNum);
			
			_afterData = new PlayerRankData(afterRank);
			
			SetTextNum(_staminaAfterNum, _afterData.StaminaMaxNum);
			SetTextNum(_followAfterNum, _afterData.FollowMaxNum);
			
			SetTextNum(_rankNum, afterRank);

			if (_button != null) {
				_button.enabled = true;
			}

			if (_loopLightAnimationImage != null && _loopLightAnimationImage.gameObject.activeInHierarchy == false) {
				_loopLightAnimationImage.gameObject.SetActive(true);
			}

			if (_effectAnimator != null) {
				// The subscription is tied to this component through AddTo.
				_effectAnimator.FadeIn().onComplete.Subscribe(_ => {
					_isFinished = true;
				}).AddTo(this);
			}

			SoundManager.PlaySE(Defs.SE_1034);
			
			_onComplete = onComplete;
			_isFinished = false;
		}

		void Start()
		{
			if(_effectAnimator != null){
				_effectAnimator.Mark();
			}

			if (_button != null) {
				_button.onClick.AddListener(OnFinish);
			}
		}

		void Update()
		{
			if (!_isFinished) {
				// The effect is finished once the base animation's Seek reaches 1.
				_isFinished = _baseAnimation != null && _baseAnimation.Seek >= 1f;
			}
		}

		void SetTextNum(Text text, int num)
		{
			if (text != null) {
				text.text = num.ToString();
			}
		}

		void OnFinish()
		{
			if (_button == null || _effectAnimator == null) {
				return;
			}

			// Before the effect finishes, a tap either skips to its end or is ignored. The tap
			// after that dismisses it.
			if (!_isFinished) {
				if (_tapToSkip) {
					_effectAnimator.Seek(1f, false);
					_isFinished = true;
				}
				return;
			}

			_button.enabled = false;

			// Rewinds and pauses all animations, then fades out. The callback and the deactivation
			// happen only when the fade-out completes.
			_effectAnimator.Seek(0f, false);
			_effectAnimator.PauseAll(true);
			
			_effectAnimator.FadeOut().onComplete.Subscribe(_ => {
				if (_onComplete != null) {
					_onComplete();
				}
				
				gameObject.SetActive(false);
			}).AddTo(this);
		}
	}
}
