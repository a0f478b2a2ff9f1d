/*
 * Builds the fixed trig tables in static constructors, which run on first use of each table type.
 * Each entry is a decimal Taylor or Newton result rounded once by ToFixed, so the tables depend on
 * no floating-point library.
 */
namespace brivovio
{
	// The values of the fixed trig tables, computed once in decimal arithmetic (exact and the
	// same on every machine) and rounded half away from zero to the nearest raw step.
	internal static class TBFixedTableMath {
		public const decimal PI = 3.1415926535897932384626433833m;
		public const decimal HALF_PI = PI / 2m;

		public static TBFixedDecimal ToFixed(decimal value) {
			// Example: 0.5 gives 32768; atan(1) is about 0.785398, times 65536 about 51471.85,
			// which rounds to 51472.
			return new TBFixedDecimal( (long)decimal.Round( value * 65536m, 0, System.MidpointRounding.AwayFromZero ), true );
		}

		// x in [-PI, PI] keeps every Taylor term small
		static decimal Reduce(decimal x) {
			decimal twoPi = PI * 2m;
			while( x > PI ) x -= twoPi;
			while( x < -PI ) x += twoPi;
			return x;
		}

		public static decimal Sin(decimal x) {
			x = Reduce( x );
			decimal term = x, sum = x, x2 = x * x;
			// The loop ends once a term underflows to 0m at decimal precision, not after a fixed
			// count.
			for( int n = 1; term != 0m; ++n ) {
				term = -term * x2 / ( ( 2 * n ) * ( 2 * n + 1 ) );
				sum += term;
			}
			return sum;
		}

		public static decimal Cos(decimal x) {
			x = Reduce( x );
			decimal term = 1m, sum = 1m, x2 = x * x;
			for( int n = 1; term != 0m; ++n ) {
				term = -term * x2 / ( ( 2 * n - 1 ) * ( 2 * n ) );
				sum += term;
			}
			return sum;
		}

		public static decimal Sqrt(decimal x) {
			if( x <= 0m ) return 0m;
			// Starting at max(x, 1) puts the first guess at or above the root. The loop stops when
			// an iteration no longer changes the value, or after 200 steps.
			decimal r = x < 1m ? 1m : x;
			for( int i = 0; i < 200; ++i ) {
				decimal next = ( r + x / r ) / 2m;
				if( next == r ) break;
				r = next;
			}
			return r;
		}

		public static decimal Atan(decimal x) {
			// Odd symmetry for negative input, and atan(x) = PI/2 - atan(1/x) above 1, leave only
			// the range 0 to 1 for the series.
			if( x < 0m ) return -Atan( -x );
			if( x > 1m ) return HALF_PI - Atan( 1m / x );
			// atan(x) = 2 atan(x / (1 + sqrt(1 + x^2))), twice, brings x below tan(PI/16)
			x = x / ( 1m + Sqrt( 1m + x * x ) );
			x = x / ( 1m + Sqrt( 1m + x * x ) );
			decimal term = x, sum = x, x2 = x * x;
			for( int n = 1; term != 0m; ++n ) {
				term = -term * x2;
				sum += term / ( 2 * n + 1 );
			}
			// Each of the two halvings halves the angle, so the series result is multiplied by 4.
			return sum * 4m;
		}

		public static decimal Asin(decimal x) {
			// Endpoints return directly because 1 - x*x would be zero, Sqrt would give 0m and the
			// division would throw.
			if( x >= 1m ) return HALF_PI;
			if( x <= -1m ) return -HALF_PI;
			return Atan( x / Sqrt( 1m - x * x ) );
		}
	}

	// sin[i] = sin(i / 1024 rad)
	public partial struct TBFixedSinTable {
		static TBFixedSinTable() {
			sin = new TBFixedDecimal[TABLE_SIZE];
			for( int i = 0; i < TABLE_SIZE; ++i ) {
				// Example: i = 1024 is sin(1) ≈ 0.841471, stored as raw 55147.
				sin[i] = TBFixedTableMath.ToFixed( TBFixedTableMath.Sin( i / 1024m ) );
			}
		}
	}

	// cos[i] = cos(i / 1024 rad)
	public partial struct TBFixedCosTable {
		static TBFixedCosTable() {
			cos = new TBFixedDecimal[TABLE_SIZE];
			for( int i = 0; i < TABLE_SIZE; ++i ) {
				cos[i] = TBFixedTableMath.ToFixed( TBFixedTableMath.Cos( i / 1024m ) );
			}
		}
	}

	// tan[i] = tan(i / 2048 rad)
	public partial struct TBFixedTanTable {
		static TBFixedTanTable() {
			tan = new TBFixedDecimal[TABLE_SIZE];
			for( int i = 0; i < TABLE_SIZE; ++i ) {
				decimal x = i / 2048m;
				tan[i] = TBFixedTableMath.ToFixed( TBFixedTableMath.Sin( x ) / TBFixedTableMath.Cos( x ) );
			}
		}
	}

	// asin[i] = asin((i - 4096) / 4096)
	public partial struct TBFixedAsinTable {
		static TBFixedAsinTable() {
			asin = new TBFixedDecimal[TABLE_SIZE];
			for( int i = 0; i < TABLE_SIZE; ++i ) {
				// Index 0 maps to asin(-1) = -PI/2, and the index equal to RANGE maps to asin(0) =
				// 0.
				asin[i] = TBFixedTableMath.ToFixed( TBFixedTableMath.Asin( ( i - RANGE ) / 4096m ) );
			}
		}
	}

	// acos[i] = acos((i - 4096) / 4096)
	public partial struct TBFixedAcosTable {
		static TBFixedAcosTable() {
			acos = new TBFixedDecimal[TABLE_SIZE];
			for( int i = 0; i < TABLE_SIZE; ++i ) {
				// acos is taken as PI/2 minus asin, so both tables share the same exact
				// arithmetic.
				acos[i] = TBFixedTableMath.ToFixed( TBFixedTableMath.HALF_PI - TBFixedTableMath.Asin( ( i - RANGE ) / 4096m ) );
			}
		}
	}

	// atan[i] = atan(i / 128)
	public partial struct TBFixedAtanTable {
		static TBFixedAtanTable() {
			atan = new TBFixedDecimal[TABLE_SIZE];
			for( int i = 0; i < TABLE_SIZE; ++i ) {
				// Example: i = 128 is atan(1) = PI/4, stored as raw 51472.
				atan[i] = TBFixedTableMath.ToFixed( TBFixedTableMath.Atan( i / 128m ) );
			}
		}
	}
}
