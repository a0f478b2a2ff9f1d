/*
 * Holds the current round number as a reactive value that starts at 1. Subscribers to
 * RoundPublisher see each change made by Increment or Clear. After Dispose the property is
 * released and set to null.
 */
using System;
using UniRx;

namespace Tiger.InGame {
	/// <summary>
	/// 現在のラウンドを数え上げます.
	/// </summary>
	public class RoundCounter : IDisposable {
		private const uint FirstRound = 1;
		private UniRx.ReactiveProperty<uint> currentRound = new ReactiveProperty<uint>(FirstRound);
	
		public uint CurrentRound {
			get { return this.currentRound.Value; }
		}
		public UniRx.IObservable<uint> RoundPublisher {
			get {
				return this.currentRound;
			}
		}

		public void Dispose() {
			if(this.currentRound != null) {
				this.currentRound.Dispose();
				this.currentRound = null;
			}
		}

		public void Clear() {
			this.currentRound.Value = FirstRound;
		}
		public void Increment() {
			this.currentRound.Value++;
		}
	}
}
