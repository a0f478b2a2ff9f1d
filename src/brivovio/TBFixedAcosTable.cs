/*
 * Maps a fixed-point ratio to a table index and returns the stored arc cosine value, or zero with
 * a warning when the index falls outside ±4096.
 */
using UnityEngine;

namespace brivovio {
	public partial struct TBFixedAcosTable 
	{
		private const int TABLE_SIZE = 8193;
		private const long RANGE = 4096;
		private const long MINUS_RANGE = -4096;

		private static TBFixedDecimal[] acos;

		public TBFixedDecimal GetData(TBFixedDecimal ratio)
		{
			// The right shift divides the raw value by 16, so raw 65536 becomes index 4096.
			long index = ratio.Get() >> 4;

			if ( index > TBFixedAcosTable.RANGE || index < TBFixedAcosTable.MINUS_RANGE ) {
				Debug.LogWarning("[TBFixedAcosTable] It is outside the valid range.");
				return (TBFixedDecimal)0;
			}
			// Adding RANGE shifts indices -4096..4096 to slots 0..8192, which matches TABLE_SIZE
			// of 8193.
			return TBFixedAcosTable.acos[TBFixedAcosTable.RANGE + index];
		}
	}
}
