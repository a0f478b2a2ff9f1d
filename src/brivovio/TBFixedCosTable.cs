/*
 * Returns an entry of the static cos table, indexed by the angle's raw value shifted right six
 * bits and wrapped into 0 to 6433.
 */
using UnityEngine;

namespace brivovio {
	public partial struct TBFixedCosTable {
		private const int TABLE_SIZE = 6434;
		private const long RANGE = 6434L;

		static TBFixedDecimal[] cos;

		public TBFixedDecimal GetData (TBFixedDecimal rad) {
			long val = rad.Get() >> 6;
			val %= RANGE;
			// The C# remainder keeps the dividend's sign, so adding RANGE maps a negative value
			// like -1 to 6433.
			if (val < 0) {
				return cos[val + RANGE];
			} else {
				return cos[val];
			}
		}
	}
}
