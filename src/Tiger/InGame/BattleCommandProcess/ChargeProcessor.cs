/*
 * Resolves a charge command on the unit's target: a roll against the command's success rate
 * decides the hit, and only a hit sets the target's action charge from the command's
 * sub-parameter.
 */
namespace Tiger.InGame.BattleCommandProcess
{
    /// <summary>
    /// Charge用のコマンド情報処理機構
    /// </summary>
    public class ChargeProcessor : IBattleCommandProcessor
    {
        public BattleCommandUnit Process(BattleCommandUnit unit)
        {
            BattleCommand rootCommand = unit.RootCommand;

            var param = rootCommand.GetSubParam();

            // 自身へのCharge判定
            unit.IsHit = RandomValueGenerator.Instance.IsWin((int)param.successRate);

            // 判定成功
            if (unit.IsHit)
            {
                // チャージ適用
                uint actionCharge = param.action;

                unit.To.SetActionCharge(actionCharge);
            }

            return unit;
        }
    }
}
