/*
 * Looks up a fixed-point tangent in a precomputed table: the angle's raw value becomes an index,
 * wraps into the table's range, and returns zero with a warning at the two half-range indices.
 */
using UnityEngine;

namespace brivovio {
    public partial struct TBFixedTanTable {
        private const int TABLE_SIZE = 6434;
        private const long RANGE = TABLE_SIZE;
        private const long HALF_PI_INDEX = (long)(TABLE_SIZE / 2);          // 3217
        private const long MINUS_HALF_PI_INDEX = (-HALF_PI_INDEX);          // (-3217)

        private static TBFixedDecimal[] tan;

        public TBFixedDecimal GetData(TBFixedDecimal rad) {
            // Shifting right by 5 floors the raw value divided by 32, so raw 3200 gives index 100.
            long index = rad.Get() >> 5;

            // C# remainder keeps the dividend's sign, leaving the index between -6433 and 6433.
            index %= RANGE;

            if (index == HALF_PI_INDEX || index == MINUS_HALF_PI_INDEX) {
                Debug.LogWarning("[TBFixedTanTable] It can't define the value.");
                return (TBFixedDecimal)0;
            }

            // Negative indices wrap upward, so -1 reads entry 6433.
            if (index < 0) {
                return tan[index + RANGE];
            }
            else {
                return tan[index];
            }
        }
    }
}
