/*
 * Gives every IStandbySpriteProvider a fixed selection-priority range of 1 to 10 and a range
 * check. As extension methods they cannot be overridden by an implementing type.
 */
namespace Tiger.InGame.UI
{
    public static class StandbySpriteProviderExtensions
    {
        /// <summary>選択優先度の最小値を返す</summary>
        /// <remarks>
        /// オーバーライドはできない
        /// </remarks>
        /// <returns>最小番号</returns>
        public static int GetMinNumber(this IStandbySpriteProvider self)
        {
            return 1;
        }

        /// <summary>選択優先度の最大値を返す</summary>
        /// <remarks>
        /// オーバーライドはできない
        /// </remarks>
        /// <returns>最大番号</returns>
        public static int GetMaxNumber(this IStandbySpriteProvider self)
        {
            return 10;
        }

        /// <summary>
        /// 指定された選択優先度が設定している選択優先度の範囲内であるか調べる
        /// </summary>
        /// <param name="orderNumber">選択優先度</param>
        /// <returns>範囲内ならばtrue</returns>
        public static bool IsValidOrderNumber(this IStandbySpriteProvider self, uint orderNumber)
        {
            // Both bounds are inclusive. For example, 0 and 11 are rejected, while 1 and 10 pass.
            return (GetMinNumber(self) <= orderNumber) && (orderNumber <= GetMaxNumber(self));
        }
    }
}
