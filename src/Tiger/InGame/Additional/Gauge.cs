/*
 * Keeps an amount between zero and a capacity, both fixed-decimal. Initialize sets the capacity
 * and empties the gauge, Set and Add clamp into range, and Normalized reports the fill fraction.
 */
using brivovio;

namespace Tiger.InGame.Additional
{
	public class Gauge
	{
		private TBFixedDecimal capacity = TBFixedDecimal.Zero;
		private TBFixedDecimal amount = TBFixedDecimal.Zero;

		public TBFixedDecimal Capacity
		{
			get { return capacity; }
		}
		public TBFixedDecimal Amount
		{
			get { return amount; }
		}
		public TBFixedDecimal Normalized
		{
			// A capacity below Epsilon gives 0 instead of dividing, so such a gauge is never full.
			get { return (TBFixedDecimal.Epsilon > capacity ? TBFixedDecimal.Zero : amount / capacity); }
		}
		public bool IsFull
		{
			get { return (TBFixedDecimal.One <= Normalized); }
		}

		public Gauge()
		{
		}
		public void Initialize(TBFixedDecimal capacity)
		{
			this.capacity = capacity;
			this.amount = TBFixedDecimal.Zero;
		}
		public void Set(TBFixedDecimal amount)
		{
			// Example: with capacity 10 and amount 8, Add(4) stores 10 and Add(-12) stores 0.
			this.amount = TBMath.Clamp(amount, TBFixedDecimal.Zero, capacity);
		}
		public void Add(TBFixedDecimal addAmount)
		{
			Set(this.amount + addAmount);
		}
	}
}
