/*
 * Min, Max, Clamp and Abs for ints and fixed-point values, plus flooring and integer powers, done
 * without floating point.
 */
namespace brivovio
{
	// Integer and fixed-point math helpers
	public static class TBMath {
		public static int Abs(int value) {
			return value < 0 ? -value : value;
		}

		public static int Min(int a, int b) {
			return a < b ? a : b;
		}

		public static int Max(int a, int b) {
			return a > b ? a : b;
		}

		public static int Clamp(int value, int min, int max) {
			if( value < min ) return min;
			if( value > max ) return max;
			return value;
		}

		public static TBFixedDecimal Min(TBFixedDecimal a, TBFixedDecimal b) {
			return a < b ? a : b;
		}

		public static TBFixedDecimal Max(TBFixedDecimal a, TBFixedDecimal b) {
			return a > b ? a : b;
		}

		public static TBFixedDecimal Clamp(TBFixedDecimal value, TBFixedDecimal min, TBFixedDecimal max) {
			if( value < min ) return min;
			if( value > max ) return max;
			return value;
		}

		//負の値も-∞方向に切り捨て
		public static int FloorToInt(TBFixedDecimal value) {
			// The arithmetic shift rounds toward negative infinity: -1.5 (raw -98304) gives -2,
			// where GetInt gives -1.
			return (int)( value.Get() >> TBFixedDecimal.SHIFT );
		}

		/// <summary>
		/// Multiplies One by value, exponent times, through the fixed-point product. A zero or
		/// negative exponent gives 1, and Pow(2, 3) gives 8.
		/// </summary>
		public static TBFixedDecimal Pow(int value, int exponent) {
			TBFixedDecimal result = TBFixedDecimal.One;
			for( int i = 0; i < exponent; ++i ) {
				result *= value;
			}
			return result;
		}
	}
}
