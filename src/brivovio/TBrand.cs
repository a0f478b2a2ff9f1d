using System;

namespace brivovio
{
	// Seeded random numbers (SplitMix64): the same seed gives the same sequence on every machine.
	public class TBrand {
		private ulong _state;

		public TBrand() : this( DateTime.UtcNow.Ticks ) {
		}

		public TBrand(long seed) {
			_state = (ulong)seed;
		}

		//0以上の値
		public long Next() {
			_state += 0x9E3779B97F4A7C15UL;
			ulong z = _state;
			z = ( z ^ ( z >> 30 ) ) * 0xBF58476D1CE4E5B9UL;
			z = ( z ^ ( z >> 27 ) ) * 0x94D049BB133111EBUL;
			z ^= z >> 31;
			return (long)( z >> 1 );
		}

		// 0 <= x < max
		public int Range(int max) {
			if( max <= 0 ) return 0;
			return (int)( Next() % max );
		}

		// min <= x < maxExclusive
		public int Range(int min, int maxExclusive) {
			return min + Range( maxExclusive - min );
		}

		// min <= x < max
		public TBFixedDecimal Range(TBFixedDecimal min, TBFixedDecimal max) {
			long width = max.Get() - min.Get();
			if( width <= 0L ) return min;
			return new TBFixedDecimal( min.Get() + Next() % width, true );
		}
	}
}
