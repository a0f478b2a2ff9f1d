/*
 * Ends a PvP match with a result panel that counts up experience and league points and shows the
 * league's icon and name image. SetInfo must come first: it stores the records, prepares the
 * experience bar and two count-up texts, and binds both league images through ImageCache. Show
 * runs the base show only for a win. OnShowEvent waits, runs the three count-ups at once, plays a
 * sound, waits for all of them and a short pause, then calls OnComplete. No panel follows this
 * one, and only the finish button group is offered.
 */
using System.Collections;
using DBaccessor;
using static DBaccessor.SOUNDSE;
using Sound;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame {

	public class PvpResultPanel : ResultPanelBase {

		[Header("PvP")]
		[SerializeField]
		private Image _pvpLeagueIcon;

		[SerializeField]
		private Image _pvpLeagueNameImage;

		[SerializeField]
		private ResultPlayerExpBar _playerExp;
		[SerializeField]
		private CountUpText _getPoint;
		[SerializeField]
		private CountUpText _totalPoint;

		private ResultRecord _before;
		private ResultRecord _after;
		/// <summary>
		/// True only once all three widgets report finished; OnShowEvent waits on this before
		/// completing.
		/// </summary>
		public bool IsFinishedUpdate {
			get {
				return _playerExp.IsFinished && _getPoint.IsFinished && _totalPoint.IsFinished;
			}
		}

		public void SetInfo(
				ResultRecord before,
				ResultRecord after,
				uint leagueUid,
				int getPoint,
				int sumPoint,
				OnCompleteEvent onComplete = null
		) {
			_before = before;
			_after = after;
			_playerExp.Init(this.gameObject, _before, _after);
			_getPoint.Init(this.gameObject, 15148u, getPoint);
			_totalPoint.Init(this.gameObject, 15148u, sumPoint);

			if (null != _pvpLeagueIcon) {
				// Both images are looked up by league id in the league table and filled through
				// ImageCache.
				ImageCache.SubscribeToImage(_pvpLeagueIcon, DB.Instance.PvPLeague.get_icon(leagueUid));
			}
			if (null != _pvpLeagueNameImage) {
				ImageCache.SubscribeToImage(_pvpLeagueNameImage, DB.Instance.PvPLeague.get_leagueNameRes(leagueUid));
			}

			_onCompleteEvent = onComplete;
		}

		#region Override Functions

		public override IEnumerator Show() {
			// For a loss this yields nothing, so the base show and OnShowEvent are not run from
			// here.
			if (ResultData.current.IsWin) {
				yield return base.Show();
			}
		}

		protected override IEnumerator OnShowEvent() {
			// 遅延開始
			yield return new WaitForSeconds(0.5f);

			// 経験値・Pvpリーグ継続ポイントの更新を開始
			StartCoroutine(_playerExp.Update());
			// Started side by side rather than chained, so all three animate together.
			StartCoroutine(_getPoint.Update());
			StartCoroutine(_totalPoint.Update());

			// SE
			SoundManager.PlaySE(Defs.SE_1028);

			// 経験値・Pvpリーグ継続ポイントの更新終了を待つ
			yield return new WaitUntil(() => IsFinishedUpdate);

			// 伝票を次へ進める前にちょっと待つ
			yield return new WaitForSeconds(0.5f);

			// 終了処理
			OnComplete();

			yield break;
		}

		public override ResultPanelBase GetNextPanel(ResultControl ctrl) {
			// Null means no further result panel follows this one.
			return null;
		}

		public override CompositeAnimatorGroup GetButtonAnimator(ResultControl ctrl) {
			// A null control returns null without touching any button.
			if (null == ctrl) {
				return null;
			}

			// Pvpの場合、リトライは非表示にする
			ctrl.RetryButton.gameObject.SetActive(false);

			// 戻るボタンだけ表示
			return ctrl.RetryFinishGroup;
		}

		#endregion
	}
}
