/*
 * Resolves a burn tick: it always hits, damage depends only on the target, is applied to it with
 * overkill discarded, and is returned in unit.Value.
 */
namespace Tiger.InGame.BattleCommandProcess
{
    /// <summary>
    /// Burn用のコマンド情報処理機構
    /// </summary>
    public class BurnProcessor : IBattleCommandProcessor
    {
        /// <summary>
        /// 与ダメージ情報を計算する
        /// </summary>
        /// <param name="unit"> 対象コマンド</param>
        public BattleCommandUnit Process(BattleCommandUnit unit)
        {
            Actor target = unit.To;
            unit.IsHit = true;
            int value  = BattleCalculator.CalculateBurnDamage(target);
            int overkillDamage = 0;
            target.ApplyDamage(value, ref overkillDamage, true);
            unit.Value = value;
            return unit;
        }
    }
}
