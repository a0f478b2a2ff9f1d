/*
 * Looks up arctangent from a table indexed by the fixed-point ratio shifted right 9 bits,
 * mirroring negative ratios by odd symmetry and clamping beyond the last entry.
 */
namespace brivovio
{
    public partial struct TBFixedAtanTable
    {
        ///固定小数点用なので、少し細かくしました
        const int TABLE_SIZE = 7333;
        const long RANGE = 7333;

        static TBFixedDecimal[] atan;

        public TBFixedDecimal GetData(TBFixedDecimal ratio)
        {
            //少数点以下2位以下のデータはテーブルから取得する
            long num = ratio.Get() >> 9;

            if (num <= -RANGE)
                return -atan[7332];

            if (num < 0)
                return -atan[-num];

            if (num >= RANGE)
                return atan[7332];

            return atan[num];
        }
    }
}
