/*
 * Wraps a TimeDrivenGauge with a lock inherited from Locker. While the gauge is locked, Reset,
 * ClockForward, Charge and Lose all do nothing, so a locked gauge keeps its amount. Initialize is
 * the one method here that clears the lock itself, before it sets up the time gauge with the cool
 * time.
 */
using brivovio;
namespace Tiger.InGame.Additional
{
	public class ActionGauge : Locker
	{
		private TimeDrivenGauge timeGauge = new TimeDrivenGauge();
		
		public TBFixedDecimal Capacity
		{
			get { return timeGauge.Capacity; }
		}
		public TBFixedDecimal Amount
		{
			get { return timeGauge.Amount; }
		}
		public TBFixedDecimal Normalized
		{
			get { return timeGauge.Normalized; }
		}
		public bool IsFull
		{
			get { return timeGauge.IsFull; }
		}
		public TBFixedDecimal TotalTime
		{
			get { return timeGauge.TotalTime; }
		}

		public int GetTimeLeft()
		{
			return timeGauge.GetTimeLeft();
		}

		public ActionGauge()
		{
		}
		
		/// <summary>
		/// 増加行動ゲージを初期化する(ロック状態をリセットする)
		/// </summary>
		/// <param name="coolTime"></param>
		public void Initialize(TBFixedDecimal coolTime)
		{
			// isLocked is cleared directly rather than through Unlock.
			isLocked = false;
			timeGauge.Initialize( coolTime );
		}

		/// <summary>
		/// ロックされていなければゲージを初期化する
		/// </summary>
		public void Reset()
		{
			if (IsLocked)
			{
				return;
			}
			timeGauge.Reset();
		}

		/// <summary>
		/// ゲージの時間を進める
		/// </summary>
		/// <param name="savingSecond"></param>
		public void ClockForward(TBFixedDecimal savingSecond)
		{
			if (IsLocked)
			{
				return;
			}
			timeGauge.ClockForward(savingSecond);
		}

		/// <summary>
		/// ゲージを増加させる
		/// </summary>
		/// <param name="rate"></param>
		public void Charge(TBFixedDecimal rate)
		{
			if (IsLocked)
			{
				return;
			}
			// rate is a fraction of capacity: rate 0.5 with capacity 10 adds 5.
			timeGauge.Charge(rate * timeGauge.Capacity);
		}

		/// <summary>
		/// ゲージをすべて失う
		/// </summary>
		public void Lose()
		{
			if (IsLocked)
			{
				return;
			}
			timeGauge.Lose();
		}
	}
}
