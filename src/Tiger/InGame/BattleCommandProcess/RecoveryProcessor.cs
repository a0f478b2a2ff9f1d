/*
 * Computes and applies healing for one target of a recovery command. IsProcessable always
 * succeeds, so ProcessorTemplate sets IsHit to true and stores the returned amount as the unit's
 * Value. The amount comes from the caster, the command's main parameters and the size of the
 * caster's team. Both percent references are 0.
 */
namespace Tiger.InGame.BattleCommandProcess
{
    public class RecoveryProcessor : IntProcessor
    {
        /// <summary>
        /// インスタンスの生成
        /// </summary>
        /// <param name="isProcessPercent">% 数値での演算を行うか</param>
        public RecoveryProcessor(bool isProcessPercent = false) : base(isProcessPercent) { }


        /// <summary>
        /// 対象が演算処理対象になりえるかを判定する.
        /// </summary>
        /// <param name="unit">対象</param>
        /// <returns>true であれば処理対象とする</returns>
        protected override bool IsProcessable(ref BattleCommandUnit unit)
        {
            return true;
        }

        /// <summary>
        /// 回復処理
        /// </summary>
        protected override int OnProcess(BattleCommandUnit command)
        {
            BattleCommand battleCommand = command.RootCommand;

            Actor from = battleCommand.RootAction.From;
            Actor to = command.To;

            DBaccessor.BATTLEACTIONPARAM_MAIN mainParam = battleCommand.GetMainParam();

            uint assignNum = BattleManager.Instance.Info.Team.GetMemberNum(from.JoinTeam.teamId);

            // The heal is derived from the caster's side, not from the target; the target only
            // receives it.
            int recoveryValue = BattleCalculator.CalculateRecovery(from, mainParam, 0, (int)assignNum);

            to.ApplyRecovery(recoveryValue);

            return recoveryValue;
        }


        protected override int GetReferenceBaseValue(BattleCommandUnit unit)
        {
            return 0;
        }

        protected override int GetReferenceSpecParameter(BattleCommandUnit unit)
        {
            return 0;
        }
    }
}
