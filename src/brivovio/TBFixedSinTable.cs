/*
 * Maps a fixed-point angle to a precomputed sine entry by shifting its raw value right six bits
 * and wrapping the result into the table.
 */
using UnityEngine;

namespace brivovio{
	public partial struct TBFixedSinTable{
		const int TABLE_SIZE = 6434;
		const long RANGE = 6434L;
		static TBFixedDecimal[] sin;

		//---------------------------------------------------

		public TBFixedDecimal GetData(TBFixedDecimal rad){
			// 1/64 の単位で引く
			long idx = rad.Get() >> 6;

			// C# remainder keeps the dividend's sign, so negative angles still give negative
			// indexes here.
			idx %= RANGE;

			// A negative remainder is moved into range, e.g. -5 becomes 6429.
			if(idx < 0L){
				return(sin[idx + RANGE]);
			}

			return(sin[idx]);
		}



	}
}
