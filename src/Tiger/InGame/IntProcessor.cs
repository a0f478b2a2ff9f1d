/*
 * Specializes ProcessorTemplate for integer results. Processed values are stored in the unit's
 * Value. The immediate path returns the reference base value, and the percent path passes the base
 * value and the spec parameter to BattleCalculator.PercentToValue. Subclasses supply those two
 * references and OnProcess.
 */
namespace Tiger.InGame
{
    /// <summary>
    /// int 型用のコマンドプロセッサー
    /// </summary>
    public abstract class IntProcessor : ProcessorTemplate<int>
    {
        /// <summary>
        /// インスタンスの生成
        /// </summary>
        /// <param name="isProcessPercent">% 数値での演算を行うか</param>
        public IntProcessor(bool isProcessPercent = false) : base( isProcessPercent ) { }


        /// <summary>
        /// 値をコマンドにセットする
        /// </summary>
        protected override void SetValue(int processedValue, ref BattleCommandUnit dst)
        {
            dst.Value = processedValue;
        }


        /// <summary>
        /// 現在の値をそのまま値とする
        /// </summary>
        protected override int GetValueImmediate(BattleCommandUnit command)
        {
            return GetReferenceBaseValue(command);
        }


        /// <summary>
        /// 現在の値をパーセント処理する
        /// </summary>
        protected override int GetValuePercent(BattleCommandUnit command)
        {
            int processedValue = BattleCalculator.PercentToValue(GetReferenceBaseValue(command), GetReferenceSpecParameter(command));

            return processedValue;
        }
    }
}
