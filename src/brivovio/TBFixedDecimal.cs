/*
 * Fixed-point value with 16 fractional bits. Arithmetic and comparison work directly on the raw
 * long, and conversion to float, double or string happens only on the way out.
 */
using System;

namespace brivovio
{
	// Q16.16 fixed-point number held in a long. All arithmetic is integer so every client
	// computes the same results from the same inputs.
	public struct TBFixedDecimal : IFormattable {
		public const int SHIFT = 16;
		const long ONE_RAW = 1L << SHIFT;

		public static readonly TBFixedDecimal Zero = new TBFixedDecimal( 0L, true );
		public static readonly TBFixedDecimal One = new TBFixedDecimal( ONE_RAW, true );
		/// <summary>
		/// The smallest step, 1/65536.
		/// </summary>
		public static readonly TBFixedDecimal Epsilon = new TBFixedDecimal( 1L, true );

		private long _value;

		public TBFixedDecimal(int value) {
			_value = (long)value << SHIFT;
		}

		public TBFixedDecimal(float value) {
			// Scaling by a power of two is exact, the cast truncates toward zero.
			_value = (long)( value * (float)ONE_RAW );
		}

		/// <summary>
		/// With isRaw false the argument is a whole number, so (3, false) stores raw 196608.
		/// </summary>
		public TBFixedDecimal(long raw, bool isRaw) {
			_value = isRaw ? raw : raw << SHIFT;
		}

		public TBFixedDecimal(TBFixedDecimal other) {
			_value = other._value;
		}

		//生の値
		public long Get() {
			return _value;
		}

		//整数部 (0方向に切り捨て)
		public int GetInt() {
			// Example: -1.5 has raw -98304, and -98304 / 65536 gives -1.
			return (int)( _value / ONE_RAW );
		}

		public float GetFloat() {
			return (float)( (double)_value / ONE_RAW );
		}

		public override string ToString() {
			return ( (double)_value / ONE_RAW ).ToString();
		}

		public string ToString(string format, IFormatProvider provider) {
			return ( (double)_value / ONE_RAW ).ToString( format, provider );
		}

		/// <summary>
		/// Lets plain ints mix into fixed-point expressions, as TBMath.Pow does.
		/// </summary>
		public static implicit operator TBFixedDecimal(int value) {
			return new TBFixedDecimal( value );
		}

		public static TBFixedDecimal operator +(TBFixedDecimal a, TBFixedDecimal b) {
			return new TBFixedDecimal( a._value + b._value, true );
		}

		public static TBFixedDecimal operator -(TBFixedDecimal a, TBFixedDecimal b) {
			return new TBFixedDecimal( a._value - b._value, true );
		}

		public static TBFixedDecimal operator -(TBFixedDecimal a) {
			return new TBFixedDecimal( -a._value, true );
		}

		public static TBFixedDecimal operator *(TBFixedDecimal a, TBFixedDecimal b) {
			// The product carries 32 fractional bits, so it is shifted back by 16 inside Int128.
			// Example: 1.5 * 2 is 98304 * 131072 = 12884901888, shifted gives 196608 = 3.0.
			return new TBFixedDecimal( (long)( ( (Int128)a._value * b._value ) >> SHIFT ), true );
		}

		public static TBFixedDecimal operator /(TBFixedDecimal a, TBFixedDecimal b) {
			// The dividend is widened and pre-shifted to keep 16 fractional bits. Example: 3 / 2
			// is (196608 << 16) / 131072 = 98304 = 1.5. A zero divisor throws
			// DivideByZeroException.
			return new TBFixedDecimal( (long)( ( (Int128)a._value << SHIFT ) / b._value ), true );
		}

		/// <summary>
		/// Raw values compare in the same order as the numbers they stand for.
		/// </summary>
		public static bool operator <(TBFixedDecimal a, TBFixedDecimal b) {
			return a._value < b._value;
		}

		public static bool operator >(TBFixedDecimal a, TBFixedDecimal b) {
			return a._value > b._value;
		}

		public static bool operator <=(TBFixedDecimal a, TBFixedDecimal b) {
			return a._value <= b._value;
		}

		public static bool operator >=(TBFixedDecimal a, TBFixedDecimal b) {
			return a._value >= b._value;
		}
	}
}
