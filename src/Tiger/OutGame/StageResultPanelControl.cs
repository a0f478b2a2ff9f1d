/*
 * Result panel shown after a stage clear. SetInfo must run first: it stores the before and after
 * records and the battle time and prepares the exp bar, the best time text and the challenge
 * banners. OnShowEvent then starts three coroutines at once, for the exp bar, the time count-up
 * and the challenge banners. It waits until all three report finished through IsFinishedUpdate
 * before calling OnComplete. In the tutorial the time and challenge parts only set their finished
 * flags.
 */
using System.Collections;
using Tiger.Common;
using DBaccessor;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	public class StageResultPanelControl : ResultPanelBase
	{
		[SerializeField]
		private ResultPlayerExpBar _playerExp;

		[Header("Time")]
		[SerializeField]
		private RectTransform _battleTimeUi;
		[SerializeField]
		private Text _time;
		[SerializeField]
		private Text _bestTime;
		[SerializeField]
		private CompositeAnimatorGroup _newRecordAnimator;

		private int _battleTime;

		[Header("Challenge")]
		[SerializeField]
		private RectTransform _challenge;
		[SerializeField]
		private RectTransform _challengeContent;

		private ResultChallengeControl[] _challengeBanners;

		private Stage _clearStage;

		private ResultRecord _before;
		private ResultRecord _after;

		private bool _finishChallenge;
		private bool _finishClearTime;
		private bool _isTutorial;

		/// <summary>
		/// True only when the exp bar and both coroutines started by OnShowEvent have finished.
		/// </summary>
		public bool IsFinishedUpdate
		{
			get { return _playerExp.IsFinished && _finishClearTime && _finishChallenge; }
		}

		/// <summary>
		/// battleTime is the count passed to Stage.GetBestTimeString; _time starts blank so the
		/// count-up begins from nothing.
		/// </summary>
		public void SetInfo(Stage stage, ResultRecord before, ResultRecord after,
			int battleTime, OnCompleteEvent onComplete = null)
		{
			_clearStage = stage;
			_before = before;
			_after = after;

			// プレイヤー経験値初期化
			_playerExp.Init(this.gameObject, _before, _after);

			_battleTime = battleTime;
			if (_bestTime != null)
			{
				_bestTime.text = _before.BestBattleTimeString;
			}
			if (_time != null)
			{
				_time.text = string.Empty;
			}

			_isTutorial = LocalSaveData.Instance.IsTutorial();
			if (_battleTimeUi != null)
			{
				_battleTimeUi.gameObject.SetActive(!_isTutorial);
			}

			var challenges = _clearStage.Challenges;
			_challengeBanners = _challengeContent.GetComponentsInChildren<ResultChallengeControl>(true);
			// Banners beyond the stage's challenge count are hidden; the others read the before
			// and after ChallengeState at the same index.
			for (var i = 0;i < _challengeBanners.Length;++i)
			{
				if (i < challenges.Length)
				{
					_challengeBanners[i].SetInfo(challenges[i], before.ChallengeState[i], after.ChallengeState[i]);
				}
				else
				{
					_challengeBanners[i].gameObject.SetActive(false);
				}
			}

			// The challenge area is hidden in the tutorial and for a multiplayer guest.
			_challenge.gameObject.SetActive(!_isTutorial && !ResultData.current.IsMultiGuest);
			_onCompleteEvent = onComplete;
		}

		protected override IEnumerator OnShowEvent()
		{
			yield return new WaitForSeconds(0.5f);

			// プレイヤー経験値ゲージ演出開始
			StartCoroutine(_playerExp.Update());

			Sound.SoundManager.PlaySE(SOUNDSE.Defs.SE_1033);

			// 獲得クリア時間を反映.
			StartCoroutine(UpdateClearTime());
			// 獲得チャレンジを反映.
			StartCoroutine(UpdateChallenge());

			// The three coroutines run in parallel, so this wait is what holds OnComplete back
			// until all of them are done.
			yield return new WaitUntil(() => IsFinishedUpdate);

			OnComplete();
		}

		/// <summary>獲得クリア時間を反映.</summary>
		private IEnumerator UpdateClearTime()
		{
			if (!_isTutorial)
			{
				yield return UpdateTime();

				// A new record is detected by comparing the formatted best time strings of the
				// before and after records.
				var isNewRecord = _before.BestBattleTimeString != _after.BestBattleTimeString;
				if (isNewRecord)
				{
					if (_bestTime != null)
					{
						_bestTime.text = _after.BestBattleTimeString;
					}
					if (_newRecordAnimator != null)
					{
						_newRecordAnimator.FadeIn();
					}
				}
			}

			_finishClearTime = true;
		}

		private IEnumerator UpdateTime()
		{
			if (_time != null)
			{
				var deltaTime = 0;
				while (_battleTime > deltaTime)
				{
					// The step is the battle time times this frame's duration, rounded up and at
					// least 1, so the count-up takes about one second whatever the time. Example:
					// 90 at 30 frames per second gives steps of 3 over 30 frames.
					var delta = Mathf.Clamp(Mathf.CeilToInt(_battleTime * Time.deltaTime), 1, int.MaxValue);
					// Clamping to _battleTime keeps the shown value from passing the real time; if
					// _battleTime is 0 or less the loop is skipped.
					deltaTime = Mathf.Clamp(deltaTime + delta, 1, _battleTime);
					_time.text = Stage.GetBestTimeString(deltaTime, true);
					yield return null;
				}

				// The final text is set after the loop so the exact battle time is shown.
				_time.text = Stage.GetBestTimeString(_battleTime, true);
			}
		}

		/// <summary>獲得チャレンジを反映.</summary>
		private IEnumerator UpdateChallenge()
		{
			if (!_isTutorial)
			{
				for (var i = 0; i < _challengeBanners.Length; ++i)
				{
					var banner = _challengeBanners[i];

					// Only banners whose state changed are played; they play one after another.
					if (!banner.NeedUpdate)
					{
						continue;
					}

					yield return StartCoroutine(_challengeBanners[i].Show());

					// A half-second pause follows each played banner except when it is in the last
					// slot.
					if (i < _challengeBanners.Length - 1)
					{
						yield return new WaitForSeconds(0.5f);
					}
				}
			}

			_finishChallenge = true;
		}

		public override ResultPanelBase GetNextPanel(ResultControl ctrl)
		{
			if (ctrl == null)
			{
				return null;
			}

			// Returns null without a controller; otherwise the first-clear panel comes next when
			// the controller needs it, and the item result panel when it does not.
			return ctrl.NeedFirstClearResult ? ctrl.FirstClearPanel : ctrl.ItemResultPanel;
		}

		public override CompositeAnimatorGroup GetButtonAnimator(ResultControl ctrl)
		{
			return ctrl != null ? ctrl.NextGroup : null;
		}
	}
}
