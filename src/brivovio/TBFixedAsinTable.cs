/*
 * Looks up an arcsine from a shared static table, using the ratio's raw fixed-point value shifted
 * right by four as the key.
 */
using UnityEngine;

namespace brivovio
{
    public partial struct TBFixedAsinTable
    {
        private const int TABLE_SIZE = 8193;
        private const long RANGE = 4096;
        private const long MINUS_RANGE = -4096;

        private static TBFixedDecimal[] asin;

        public TBFixedDecimal GetData(TBFixedDecimal ratio)
        {
			long cos = ratio.Get() >> 4;
            if (cos > RANGE || cos < MINUS_RANGE)
            {
                Debug.LogWarning("[TBFixedAsinTable] It is outside the valid range.");
                // Keys beyond ±4096 log a warning and yield zero.
                return (TBFixedDecimal)0;
            }
            // Offsetting by RANGE maps keys -4096..4096 onto indices 0..8192, so TABLE_SIZE is
            // 8193.
            return asin[RANGE + cos];
        }
    }
}
