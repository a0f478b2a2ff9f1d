/*
 * Moves a tank off screen along the map's scroll direction. Play looks up the tank's view and its
 * team's map and resets the remaining distance to 50. Update, called with elapsed seconds, shifts
 * the view's local z and counts the distance down. Stop hides the view and ends its animation once
 * the distance reaches 0.
 */
using UnityEngine;

namespace Tiger.InGame {
	public class TankScreenOut {
		private static readonly float MoveDistance = 50f; // 退場時に動く距離.

		private bool isPlaying;
		private TankView actorView;
		private MapScroll map;

		private float restDistance = MoveDistance;

		public TankScreenOut() {
		}

		public bool IsPlaying {
			get { return isPlaying; }
		}

		public void Play(Actor actor) {
			this.actorView = BattleManager.Instance.Views.GetTankView(actor);
			if (this.actorView == null || !this.actorView.IsValid()) {
				return;
			}

			this.map = BattleManager.Instance.Views.GetMap(actor.JoinTeam.teamId);

			// あらかじめ決めた距離
			this.restDistance = MoveDistance;

			isPlaying = true;
		}
		public void Stop() {
			if (this.actorView != null) {
				this.actorView.SetVisible(false);
				this.actorView.StopAnimation();
			}
			isPlaying = false;
		}
		public void Update(float elapsedSecond) {
			if(!isPlaying || !this.actorView.IsValid()) {
				return;
			}

			// ローカル座標.
			var position = this.actorView.gameObject.transform.localPosition;

			// 移動量 = 進行速度 * 経過時間.
			var progress = this.map.Speed * elapsedSecond;
			// ローカル座標を、マップの進行方向に動かす.
			position.z -= (progress * this.map.Direction);
			// 反映.
			this.actorView.gameObject.transform.localPosition = position;

			// 残りの移動予定距離を算出.
			this.restDistance = Mathf.Max(0f, this.restDistance - progress);

			// もう動かない
			if(!IsMovable()) {
				this.Stop();
			}
		}

		private bool IsMovable() {
			return 0f < this.restDistance;
		}
	}
}
