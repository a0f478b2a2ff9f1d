/*
 * Hands out actors one at a time for a turn cycle and advances the round when a cycle ends. When
 * the cycle is empty, Pull refills it from the shared TurnActorList, then sorts the remaining
 * actors and removes the first. If that empties the cycle, it increments the round counter and
 * files a request on the optional round limiter. Initialize must succeed first, and it needs both
 * the actor list and the counter.
 */
using System;
using System.Collections.Generic;
using UniRx;

namespace Tiger.InGame {
	public class TurnActorPicker : IDisposable {
		private TurnActorList				targets;
		private TurnActorSort				sorter;
		private System.Collections.Generic.List<Actor> orderInCycle;

		// 管理オブジェクト.
		private RoundCounter				roundCounter;
		private RoundLimitation				roundLimitter;

		public void Initialize(TurnActorList targetsFrom, RoundCounter roundCounter, RoundLimitation optionalRoundLimitter = null) {
			if( targetsFrom == null
			||	roundCounter == null) {
				return;
			}
			this.targets = targetsFrom;

			// キャストを順番に詰めたもの.
			if(this.orderInCycle == null) {
				this.orderInCycle = new System.Collections.Generic.List<Actor>(10);
			}

			// ソートオブジェクトは先に取得しておく.
			if(this.sorter == null) {
				this.sorter = new TurnActorSort();
			}

			this.roundLimitter	= optionalRoundLimitter;
			this.roundCounter	= roundCounter;

			Clear();
		}

		public void Remove(Actor actor) {
			if(!IsAvailable()) {
				return;
			}

			this.orderInCycle.Remove(actor);
		}

		public void Clear() {
			if(!IsAvailable()) {
				return;
			}

			this.orderInCycle.Clear();
		}

		public Actor Pull() {
			if(!IsAvailable()) {
				return null;
			}

			// 使いきったら生成し直す.
			if(0 >= this.orderInCycle.Count) {
				// 更新してもダメなら、誰もいないので離脱.
				if(0 >= Reload()) {
					return null;
				}
			}

			// ソート.
			this.sorter.Sort(this.orderInCycle);

			// ソート後の先頭要素を取得して返却.
			var pulled = this.orderInCycle[0];
			this.orderInCycle.RemoveAt(0);

			// ラウンドの更新を要求する.
			this.MightRequestRound();

			return pulled;
		}

		public void Cleanup() {
			// 操作対象が先を残して終わる場合.
			bool hasNext = (0 < this.orderInCycle.Count);

			// 最終ウェーブだったら、次に進めない(無駄なラウンドを回さない)
			if(BattleManager.Instance.Info.Stage.IsFinalWave) {
				hasNext = false;
			}

			// 操作対象をクリアする.
			this.Clear();

			// （先にウェーブが進んでいたら、先にウェーブが進む）
			if(hasNext) {
				// 次へ進める
				this.MightRequestRound();
			}
		}

		public void Dispose() {
			this.roundCounter		= null;
			this.roundLimitter		= null;
			if(this.orderInCycle != null) {
				this.orderInCycle.Clear();
				this.orderInCycle	= null;
			}
			this.targets = null;
		}

		private bool IsAvailable() {
			return (this.targets.IsAvailableList() &&
					(null != this.sorter) &&
					(null != this.orderInCycle));
		}

		private int Reload() {
			if(!IsAvailable()) {
				return 0;
			}

			this.targets.AddToAll(this.orderInCycle);
			return this.orderInCycle.Count;
		}
	
		private bool MightRequestRound() {
			// 次を処理できる場合はラウンド更新しない.
			if(0 < this.orderInCycle.Count) {
				return false;
			}

			if(this.roundLimitter != null) {
				this.roundLimitter.RequestIncrement();
			}
			if(this.roundCounter != null) {
				this.roundCounter.Increment();
			}

			return true;
		}
	}
}
