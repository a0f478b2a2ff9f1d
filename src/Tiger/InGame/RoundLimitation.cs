/*
 * Tracks how many rounds have passed against a limit, where a limit of 0 means unlimited.
 * Advancing a round takes two steps: RequestIncrement marks an advance as pending, and
 * MightIncrement applies it and pushes limit minus current to LeftRoundPublisher. Initialize must
 * run first; it resets the count and recreates the property if Dispose released it.
 */
using System;
using UniRx;

namespace Tiger.InGame {
	/// <summary>
	/// ラウンドの限界処理に使います
	/// </summary>
	public class RoundLimitation : IDisposable {
		private bool hasRequest;
		private uint currentRound;
		private uint limitRound;
		private UniRx.ReactiveProperty<uint> leftRound = new ReactiveProperty<uint>();

		public bool WithinLimit {
			get { return (this.IsUnlimited || (this.limitRound > this.currentRound)); }
		}
		public bool IsFinalRound {
			// Example: with a limit of 3, rounds 0, 1 and 2 are counted, and current 2 is the
			// final one.
			get { return (!IsUnlimited) && ((this.limitRound - 1) == CurrentRound); }
		}
		public bool IsExceedLimit {
			get { return (this.hasRequest && IsFinalRound); }
		}
		public bool IsUnlimited {
			get { return (0 == this.limitRound); }
		}
		public uint CurrentRound {
			get { return currentRound; }
		}
		public UniRx.IObservable<uint> LeftRoundPublisher {
			get {
				return this.leftRound;
			}
		}
	
		public void Dispose() {
			this.hasRequest = false;
			this.currentRound = 0;
			this.limitRound = 0;
			if(this.leftRound != null) {
				this.leftRound.Dispose();
				this.leftRound = null;
			}
		}

		public void Initialize(uint limitCount) {
			this.hasRequest = false;
			this.currentRound = 0;
			this.limitRound = limitCount;

			if(this.leftRound == null) {
				this.leftRound = new ReactiveProperty<uint>(0);
			}
			if(this.leftRound != null) {
				this.leftRound.Value = limitRound - currentRound;
			}
		}

		public void RequestIncrement() {
			this.hasRequest = true;
		}
		/// <summary>
		/// Returns false and changes nothing when no request is pending, so repeated calls advance
		/// at most once per request.
		/// </summary>
		public bool MightIncrement() {
			if(!this.hasRequest) {
				return false;
			}

			this.currentRound++;
			this.hasRequest = false;

			if(this.leftRound != null) {
				this.leftRound.Value = limitRound - currentRound;
			}

			return true;
		}
	}
}
