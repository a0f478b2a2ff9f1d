namespace Tiger.InGame.BattleCommandProcess
{
    /// <summary>
    /// Assist用のコマンド情報処理機構
    /// ※アクションにより計算処理が異なるので一つの共通プロセッサに詰められん
    /// </summary>
    public class AssistProcessor : IBattleCommandProcessor
    {
        /// <summary>
        /// 命中扱いにして値を0にする
        /// </summary>
        /// <param name="unit"> 対象コマンド</param>
        public BattleCommandUnit Process(BattleCommandUnit unit)
        {
            // An assist always hits and changes no value; its effect is applied elsewhere.
            unit.IsHit = true;
            unit.Value = 0;
            return unit;
        }
    }
}
