/*
 * Counts down from a set total toward zero and reports progress as a fraction from 0 to 1. Set
 * fixes both the total and the time left. Reset refills the time left from the stored total.
 * ClockForward and ForceTimeOver only move the time left down.
 */
using brivovio;

/*
 * 액션 게이지 카운터 시간 처리 클래스
 */
namespace Tiger.InGame.Additional
{
	public class TimeCount
	{
		private TBFixedDecimal timeLeft = TBFixedDecimal.Zero;
		private TBFixedDecimal totalTime= TBFixedDecimal.Zero;

		public TimeCount() {}

		public TBFixedDecimal Left
		{
			get { return timeLeft; }
		}

		public TBFixedDecimal Total
		{
			get { return totalTime; }
		}

		/// <summary>
		/// Progress is 1 minus left/total, clamped to 0..1; for example total 5000 with 3200 left
		/// gives 0.36. A total of zero or less reports 0 and avoids dividing by it.
		/// </summary>
		public TBFixedDecimal GetProgress()
		{
			if ( TBFixedDecimal.Zero < totalTime )
				return TBMath.Clamp( TBFixedDecimal.One - ( timeLeft / totalTime ), TBFixedDecimal.Zero, TBFixedDecimal.One );

			return TBFixedDecimal.Zero;
        }

        public void Set( TBFixedDecimal second )
        {
            totalTime = second;
            timeLeft = second;
        }

        public void Reset()
        {
            timeLeft = totalTime;
        }

        public void ForceTimeOver()
        {
            timeLeft = TBFixedDecimal.Zero;
        }

        public void ClockForward( TBFixedDecimal second )
        {
            // Floors at zero, so a step larger than the time left stops at 0 instead of going
            // negative.
            timeLeft = TBMath.Max( TBFixedDecimal.Zero, timeLeft - second );
        }
	}
}
