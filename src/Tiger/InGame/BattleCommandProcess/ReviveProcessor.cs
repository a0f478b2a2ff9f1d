/*
 * Revives a knocked-out target. CanApply rejects a unit with no target or with a living target,
 * which marks it as missed without a roll. Otherwise a success roll decides. On success, a
 * recovery amount derived from the caster and the effect parameters is passed to TeamInfo.Respawn
 * and stored as Value.
 */
using Tiger.InGame.DataAccessor;

namespace Tiger.InGame.BattleCommandProcess
{
    /// <summary>
    /// 戦闘不能から復活コマンドの処理を行う.
    /// </summary>
    public class ReviveProcessor : IBattleCommandProcessor
    {
        public ReviveProcessor() { }

        public BattleCommandUnit Process(BattleCommandUnit unit)
        {
            if (false == CanApply(unit))
            {
                unit.IsHit = false;
                return unit;
            }

            BattleCommand battleCommand = unit.RootCommand;
            DBaccessor.BATTLEACTIONPARAM_EFFECTS sub = battleCommand.GetSubParam();

            // On a failed roll, Value is left as it was.
            unit.IsHit = RandomValueGenerator.Instance.IsWin((int)sub.successRate);
            if (true == unit.IsHit)
            {
                int recovery = BattleCalculator.CalculateRecoveryOnRevive(battleCommand.RootAction.From, sub);
                TeamInfo teamInfo = BattleManager.Instance.Info.Team;

                teamInfo.Respawn(unit.To.JoinTeam.teamId, (uint)unit.To.JoinTeam.teamIndex, recovery);
                unit.Value = recovery;
            }

            return unit;
        }


        private bool CanApply(BattleCommandUnit unit)
        {
            if (null == unit.To) {//アクター１体分の結果取得要求なのに対象なしは致命的な不具合
                return false;
            }

            if (false != unit.To.IsAlive)
            {
                return false;
            }

            return true;
        }
    }
}
