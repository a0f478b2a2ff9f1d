/*
 * A template for battle command processors that produce one result value per unit. Process asks
 * the subclass whether the unit is processable and records the answer as IsHit. It then stores
 * either the OnProcess result or default(T) through SetValue. The constructor decides once whether
 * GetValue takes the immediate path or the percent path.
 */
namespace Tiger.InGame
{
    /// <summary>
    /// バトルコマンド処理のテンプレート
    /// </summary>
    public abstract class ProcessorTemplate<T> : IBattleCommandProcessor
    {
        /// <summary>
        /// 値の算出の仕方
        /// </summary>
        private delegate T ValueCalculateFunc(BattleCommandUnit unit);
        /// <summary>
        /// Chosen in the constructor and never changed, so a processor instance keeps one
        /// calculation mode for its whole lifetime.
        /// </summary>
        private ValueCalculateFunc valueCalculateFunc;


        /// <summary>
        /// 対象が演算処理対象になりえるかを判定する.
        /// </summary>
        /// <param name="unit">対象</param>
        /// <returns>true であれば処理対象とする</returns>
        protected abstract bool IsProcessable(ref BattleCommandUnit unit);

        
        /// <summary>
        /// コマンドの各種処理を行い、結果の値を返す
        /// </summary>
        protected abstract T OnProcess(BattleCommandUnit unit);

        /// <summary>
        /// パーセント処理の参照となる基礎値を取得する
        /// </summary>
        protected abstract T GetReferenceBaseValue(BattleCommandUnit unit);

        /// <summary>
        /// パーセント処理の参照となるパラメータを取得する
        /// </summary>
        protected abstract T GetReferenceSpecParameter(BattleCommandUnit unit);

        /// <summary>
        /// 値をコマンドにセットする
        /// </summary>
        protected abstract void SetValue(T processedValue, ref BattleCommandUnit dst);

        /// <summary>
        /// 現在の値をそのまま値とする
        /// </summary>
        protected abstract T GetValueImmediate(BattleCommandUnit unit);

        /// <summary>
        /// 現在の値をパーセント処理する
        /// </summary>
        protected abstract T GetValuePercent(BattleCommandUnit unit);



        /// <summary>
        /// インスタンスの生成
        /// </summary>
        /// <param name="isProcessPercent">% 数値での演算を行うか</param>
        public ProcessorTemplate(bool isProcessPercent = false)
        {
            // The cast gives the conditional expression a delegate type. The bound methods are
            // abstract, so the calls reach the subclass overrides.
            valueCalculateFunc = isProcessPercent ? GetValuePercent : (ValueCalculateFunc)GetValueImmediate;
        }

        /// <summary>
        /// 値を取得する
        /// </summary>
        protected T GetValue(BattleCommandUnit unit)
        {
            return valueCalculateFunc(unit);
        }


        public BattleCommandUnit Process(BattleCommandUnit unit)
        {
            // IsProcessable receives the unit by ref, so the flags it writes end up on the unit
            // that is returned.
            unit.IsHit = IsProcessable(ref unit);

            if ( unit.IsHit )
            {
                SetValue(OnProcess(unit), ref unit);
            }
            else
            {
                // A unit that is not processed still gets a value: default(T). For IntProcessor
                // subclasses, Value therefore becomes 0.
                SetValue(default(T), ref unit);
            }

            return unit;
        }
    }
}
