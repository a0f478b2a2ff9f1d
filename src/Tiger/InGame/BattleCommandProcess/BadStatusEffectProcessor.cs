/*
 * Resolves a status-ailment command: the success rate comes from BattleCalculator using the
 * target, the unit and the command's base rate, and a random win counts as a hit. On a hit the
 * target tries to add the effect and writes the result into unit.Value; a refusal turns the hit
 * into a miss. The history mark is set whether or not the command hit.
 */
namespace Tiger.InGame.BattleCommandProcess
{
    /// <summary>
    /// BadStatusEffect用のコマンド情報処理機構
    /// </summary>
    public class BadStatusEffectProcessor : IBattleCommandProcessor
    {
        /// <summary>
        /// 状態異常付与情報を計算する
        /// </summary>
        /// <param name="unit"> 対象コマンド情報</param>
		/// <retruns> 処理結果 </retruns>
        public BattleCommandUnit Process(BattleCommandUnit unit)
        {
            BattleCommand cmd = unit.RootCommand;
            var param = cmd.GetSubParam();
            // 状態異常判定
            int successRate = BattleCalculator.CalculateBadStatusSuccessRate(unit.To, unit, (int)param.successRate);
            unit.IsHit = RandomValueGenerator.Instance.IsWin(successRate);

            // 判定成功
            if (unit.IsHit)
            {
                // 状態異常適用を試みる
                if (!unit.To.TryAddStatusEffect(cmd, out unit.Value))
                {
                    // 適用失敗の場合は状態異常不成功扱い
                    unit.IsHit = false;
                }
            }

            // 履歴に登録

            BattleManager.Instance.ToolBox.StatusEffectHistory.MarkOnCommandEnd(unit.To, unit.RootCommand.ActionDefUid);

            return unit;
        }
    }
}
