/*
 * Plain fixed-point 2D and 3D vectors with no operations of their own.
 */
namespace brivovio
{
	public struct TBFixedVector2 {
		public TBFixedDecimal x;
		public TBFixedDecimal y;
	}

	public struct TBFixedVector3 {
		public TBFixedDecimal x;
		public TBFixedDecimal y;
		public TBFixedDecimal z;
	}
}
