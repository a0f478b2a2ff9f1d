/*
 * Tries to apply a status effect to the unit's target. The roll against successRate comes first.
 * TryAddStatusEffect runs only when the roll wins, writes Value through its out argument, and
 * turns the unit into a miss if it refuses. The status effect history is marked for the target and
 * the action after every attempt, hit or not.
 */
using Tiger.InGame.DataAccessor;

namespace Tiger.InGame.BattleCommandProcess
{
    /// <summary>
    /// 状態異常付与コマンドをProcessするクラス.
    /// </summary>
    public class StatusEffectProcessor : IBattleCommandProcessor
    {
        public StatusEffectProcessor() { }

        /// <summary>
        /// コマンド実行.
        /// </summary>
        public BattleCommandUnit Process(BattleCommandUnit unit)
        {
            BattleCommand battleCommand = unit.RootCommand;
            DBaccessor.BATTLEACTIONPARAM_EFFECTS sub = battleCommand.GetSubParam();

            unit.IsHit = RandomValueGenerator.Instance.IsWin((int)sub.successRate);

            // StatusEffect付与
            if (unit.IsHit && !unit.To.TryAddStatusEffect(battleCommand, out unit.Value))
            {
                unit.IsHit = false;
            }

            BattleManager.Instance.ToolBox.StatusEffectHistory.MarkOnCommandEnd(unit.To, unit.RootCommand.ActionDefUid);

            return unit;
        }
    }
}
